using UnityEngine;

#pragma warning disable 618

namespace Gesturator
{
    [System.Serializable]
    public class OtherIsAllowed : Rule
    {
        public int gesture;

        [System.NonSerialized]
        private Gesture targetGesture;

        public OtherIsAllowed() : base() { }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            // The target is cached and looked up again only if the gesture code changes.
            if (targetGesture == null || targetGesture.gesture != gesture)
            {
                targetGesture = null;
                for (int i = 0; i < GesturatorRoot.gestures.Length; i++)
                {
                    if (GesturatorRoot.gestures[i].gesture == gesture)
                    {
                        targetGesture = GesturatorRoot.gestures[i];
                        break;
                    }
                }
            }
            // Reads the other gesture's last result, so it depends on the order in which gestures
            // are resolved. A code that matches no gesture is not allowed.
            return targetGesture != null && targetGesture.isAllowed;
        }

        public override string ToString()
        {
            return "gest" + gesture + " is allowed";
        }
    }
}
