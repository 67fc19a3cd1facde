/*
 * Gesturator root for the tutorial, in which every gesture is always allowed and the pointer
 * position comes from a UI RectTransform instead of the level. Start loads all gestures from the
 * JSON database and scales the root. It then attaches each leaf to this root, clears the leaf's
 * selection, and recomputes point size both now and on every scale change.
 */
using System.Linq;
using Beldera.JSONBase;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Gesturator
{
    /// <summary>
    /// Mouse Position Root is a Gesturator version that doesn't interact with level, and
    /// mouse position defines gesture position.
    /// </summary>
    public class GesturatorTutorialRoot : GesturatorRoot
    {
        public RectTransform mousePosition;

        public override bool isAllowed()
        {
            return true;
        }

        public override Vector2 getMousePosition()
        {
            return mousePosition.position;
        }

        public override void OnDrawGizmos()
        {
        }

        void Start()
        {
            gestures = JSONBaseManager.getDatabase<Gesture>().ToArray();
            if (root != null)
            {
                root.localScale = new Vector3(gesturatorSize, gesturatorSize, gesturatorSize);
            }
            tutorial = FindObjectOfType<GuiTutorialFinger>();
            gesturator = this;
            if (leafs != null)
            {
                foreach (var leaf in leafs)
                {
                    leaf.setParent(this);
                    leaf.selected = false;
                }
            }

            countPointSize();
            GesturatorScaler.OnGesturatorScaleChange += countPointSize;
            isAllowed();
        }

        public override void end()
        {
            // The END phase check makes repeated calls do nothing until the phase changes again.
            if (phase != GestPhase.END)
            {
                phase = GestPhase.END;
                // actualGesture starts as the root's gesture and ends as the last leaf's, or stays
                // the root's when gestureLeafs is empty.
                actualGesture = gesture;
                for (int i = 0; i < gestureLeafs.Length; i++)
                {
                    gestureLeafs[i].setInPath();
                    actualGesture = gestureLeafs[i].gesture;

                    // Each leaf on the path, and then the root, fades to white at 30% alpha over
                    // one second measured in real time rather than scaled game time.
                    gAnimator.addAnimation(gestureLeafs[i].transform, new ValueAnimator.SvgColor(new Color(1, 1, 1, 0.3f)),
                        1f, timeType: TimeType.RealTime);
                }

                gAnimator.addAnimation(transform, new ValueAnimator.SvgColor(new Color(1, 1, 1, 0.3f)), 1f, timeType: TimeType.RealTime);
                setInPath();
            }
        }
    }
}
