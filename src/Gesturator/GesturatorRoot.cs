/*
 * Runs the on-screen radial gesture picker and turns a pointer drag into a numeric gesture code
 * for the player. While the pointer is held, Update drives move: the first call begins a gesture
 * at the pointer, and later calls pick one of eight direction leafs around the root and then,
 * through resolveLeaf, one of three child leafs of that direction, keeping the chosen path in
 * gestureLeafs. On release, end builds the code and checks it against the tutorial and the shared
 * static gestures table. It then raises a Newgesture event, cancels the gesture, or holds it in
 * waitingGesture until the next GestureUsed or GestureCanceled event. Alongside this,
 * updatePlayerPosition keeps checkPositions up to date: the player's current spot, a predicted
 * landing spot and an optional spot after the gesture.
 */
using AdvancedInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValueAnimator;
using TMPro;
using System;
using Beldera.Terrain;
using PridaVia;
using Beldera;

namespace Gesturator
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(Image))]
    public class GesturatorRoot : GesturatorLeaf
    {

        /// <summary>
        /// Passed to each gesture's resolveIfAllowed in updateGestureAllow.
        /// </summary>
        public bool deepLog;
        public bool showGestures;
        /// <summary>
        /// END means no gesture is being drawn; move treats END as the signal to call begin, and
        /// end returns at once when already in END.
        /// </summary>
        public GestPhase phase = GestPhase.END;
        public float gesturatorSize = 1f;

        /// <summary>
        /// Strength of the drift that moves the root away from the pointer in move;
        /// floatingEffectLog scales the drag distance inside the logarithm.
        /// </summary>
        public float floatingEffect = 0.2f;
        public float floatingEffectLog = 0.2f;

        /// <summary>
        /// Recomputed by countPointSize; a third of it is the dead zone around the root in move,
        /// and half of it is the dead zone around a leaf's entry point in resolveLeaf.
        /// </summary>
        public float bigPointRadius = 65f;
        protected GuiTutorialFinger tutorial;
        /// <summary>
        /// Static, so every root shares one table; Start reloads it from the database only when it
        /// is missing or its length differs from the database count.
        /// </summary>
        [ReadOnly, Inspect("showG")]
        public static Gesture[] gestures;

        public TerrainMatcher tm;

        /// <summary>
        /// Visibility condition for the Inspect attribute on gestures.
        /// </summary>
        private bool showG()
        {
            return showGestures;
        }

        /// <summary>
        /// Unity calls OnEnable before Start, so mc is already looked up by the time the event
        /// subscriptions below check it.
        /// </summary>
        private void Start()
        {
            if (originalGesturator)
            {
                userGesturator = this;
                GestureTrickMapper.MapTricksToGestures();
                GestureTrickMapper.UpdateConditionPurchase();
            }
            // Must be loaded before sendContext and before Update first calls updateGestureAllow,
            // because both index into this array.
            if (gestures == null || gestures.Length != Beldera.JSONBase.JSONBaseManager.getDatabase<Gesture>().getCount())
            {
                gestures = Beldera.JSONBase.JSONBaseManager.getDatabase<Gesture>().ToArray();
            }
            tutorial = FindObjectOfType<GuiTutorialFinger>();
            gesturator = this;
            if (leafs != null)
            {
                foreach (GesturatorLeaf leaf in leafs)
                {
                    leaf.setParent(this);
                    leaf.selected = false;
                }
            }
            // Measures once now and again on every scale change; the handler is removed in
            // OnDestroy.
            countPointSize();
            GesturatorScaler.OnGesturatorScaleChange += countPointSize;
            sendContext();
            if (mc != null)
            {
                LevelOperations.Instance.subscribe<PlayerPosChanged>(updatePlayerPosition, mc.gameObject);
                LevelOperations.Instance.subscribe<PlayerHeightChanged>(updatePlayerPosition, mc.gameObject);
                LevelOperations.Instance.subscribe<TerrainChanged>(updatePlayerPosition, mc.gameObject);
                LevelOperations.Instance.subscribe<GestureUsed>(processUsed, mc.gameObject);
                LevelOperations.Instance.subscribe<GestureCanceled>(processCanceled, mc.gameObject);
                LevelOperations.Instance.subscribe<PlayerStartTransition>(removeCheckPositions, mc.gameObject);
            }
            isAllowed();
            image.enabled = false;
            // Zero alpha keeps the hover highlight invisible until begin and the animations in end
            // change it.
            if (hoverImage != null) hoverImage.color = new Color(255, 255, 255, 0);
        }

        public void OnDestroy()
        {
            // The static event keeps a reference to this method, so without removal a scale change
            // would call countPointSize on a destroyed component.
            GesturatorScaler.OnGesturatorScaleChange -= countPointSize;
        }
        /// <summary>
        /// How many entries of gestures updateGestureAllow re-evaluates each frame, spreading the
        /// cost over several frames.
        /// </summary>
        public int gestureCheckPerFrame = 4;

        /// <summary>
        /// Slot 0 is the player's current position and slot 1 a predicted position, both kept by
        /// updatePlayerPosition; end and passWaintingGesture may add a third slot from the issued
        /// gesture's stepAfterState and destinationState.
        /// </summary>
        public CheckPosition[] checkPositions = new CheckPosition[] { new CheckPosition(), new CheckPosition() };

        /// <summary>
        /// Only an instance with this flag still set registers itself as userGesturator and maps
        /// tricks in Start.
        /// </summary>
        [System.NonSerialized] public bool originalGesturator = true;
        /// <summary>
        /// Overwritten every Update from mc.direction, or 0 without mc; used as the sign of step
        /// offsets in the position prediction.
        /// </summary>
        public int direction = 1;

        /// <summary>
        /// Records the new state in slot 0 and drops the third slot once the transition goes to the
        /// walk-run state or to the state stored in slot 1.
        /// </summary>
        void removeCheckPositions(PlayerStartTransition e)
        {

            checkPositions[0].stateHash = e.hash;
            if (checkPositions.Length > 2 && ((e.hash == MotionControl.walkRunState) || (e.hash == checkPositions[1].stateHash)))
                checkPositions = new CheckPosition[] { checkPositions[0], checkPositions[1] };
        }

        /// <summary>
        /// Called on player position, height and terrain changes. Walk-run states all collapse to
        /// the single walkRunState hash, so slot 0 compares equal for any of them.
        /// </summary>
        public void updatePlayerPosition()
        {
            checkPositions[0].height = mc.floor;
            checkPositions[0].step = mc.stepCorrected;
            checkPositions[0].stateHash = asWalkrunMask.walkrunStates.Contains(mc.actualState) ? MotionControl.walkRunState : mc.actualState;

            // Slot 1's step is recomputed only with no jump, a climb jump, or a jump that does not
            // modify its resolve point. Otherwise the earlier step is kept and only its height is
            // refreshed at the end.
            if (mc.jumpResolver.jump == null || mc.jumpResolver.jump.jumpType == JumpResolver.JumpType.climb || !mc.jumpResolver.modifyResolvePoint)
            {
                // Finds how far ahead the local terrain first drops. The scan stops at the first
                // entry that differs from entry 0: a rise gives 0, a drop at index i gives i, and
                // flat terrain gives 0. For example, local heights 3,3,2 give index2direction 2.
                int pomVal = mc.terrain.localPredictedTerrain[0];
                int index2direction = 0;

                for (int i = 0; i < 8; i++)
                {
                    if (pomVal < mc.terrain.localPredictedTerrain[i])
                    {
                        index2direction = 0;
                        break;
                    }
                    else if (pomVal > mc.terrain.localPredictedTerrain[i])
                    {
                        index2direction = i;
                        break;
                    }
                }

                // A non-climb jump without a modified resolve point predicts no movement, so slot
                // 1 copies slot 0's step.
                if (!mc.jumpResolver.modifyResolvePoint && mc.jumpResolver.jump != null && mc.jumpResolver.jump.jumpType != JumpResolver.JumpType.climb)
                {
                    checkPositions[1].step = checkPositions[0].step;
                }
                else
                {
                    // Looks ahead by the drop distance in the facing direction and follows any
                    // fall from there, starting at the current floor height.
                    checkPositions[1].step = resolveFallEndPosition(CollisionResolver.normalizeStep(mc.stepCorrected + direction * index2direction),
                        checkPositions[0].height);
                }
            }

            // The height is read after either branch, so it stays current even when the step was
            // kept unchanged.
            checkPositions[1].height = mc.terrain.predictedTerrain[checkPositions[1].step];

            checkPositions[1].stateHash = MotionControl.walkRunState;

        }


        /// <summary>
        /// Maps a height drop to how many steps forward the fall lands: a drop of 1 gives 1, 2 or 3
        /// give 2, and 4 or more give 3. It is only called with a positive drop.
        /// </summary>
        static int conversion(int diff)
        {
            if (diff == 1) return 1;
            else if (diff <= 3) return 2;
            else return 3;
        }

        /// <summary>
        /// Follows a fall step by step. If the terrain at nearEdgeStep is not below fromHeight, the
        /// player stays there. Otherwise the code skips ahead conversion(drop) steps. A lower far
        /// edge recurses from it, a higher one returns the step behind the near edge, and an equal
        /// one lands on it. Each recursion starts from a strictly lower height, so it ends.
        /// Example: fromHeight 5 and near height 3 give a drop of 2 and a jump of 2 steps; a far
        /// height of 3 lands there.
        /// </summary>
        private int resolveFallEndPosition(int nearEdgeStep, int fromHeight)
        {
            int lowEdgeHeight = mc.terrain.predictedTerrain[nearEdgeStep];
            if (lowEdgeHeight >= fromHeight)
            {
                return nearEdgeStep;
            }
            else
            {
                int heightDifference = fromHeight - lowEdgeHeight;
                int farEdgeStep = CollisionResolver.normalizeStep(nearEdgeStep + direction * conversion(heightDifference));
                int farEdgeHeight = mc.terrain.predictedTerrain[farEdgeStep];
                if (lowEdgeHeight > farEdgeHeight)
                {
                    return resolveFallEndPosition(farEdgeStep, lowEdgeHeight);
                }
                else if (lowEdgeHeight < farEdgeHeight)
                {
                    farEdgeStep = CollisionResolver.normalizeStep(nearEdgeStep - direction);
                    farEdgeHeight = mc.terrain.predictedTerrain[farEdgeStep];
                    return farEdgeStep;
                }
                else
                {
                    return farEdgeStep;
                }
            }

        }

        /// <summary>
        /// Only raises maxLevel; a lower value is ignored.
        /// </summary>
        public void setMaxLevel(int i)
        {
            if (i > maxLevel) maxLevel = i;
        }

        /// <summary>
        /// Sets the digit at pos and cuts the path to pos+1 digits, copying earlier digits and
        /// zero-filling any gap. For example, [3,1,2] with pos 1 and number 5 becomes [3,5], and
        /// [3] with pos 2 becomes [3,0,number]. A negative pos changes nothing.
        /// </summary>
        public void setGesturePart(int pos, int number)
        {
            if (pos < 0) return;
            int[] houf = new int[pos + 1];
            for (int i = 0; i <= pos && i < newgesture.Length; i++)
            {
                houf[i] = newgesture[i];
            }
            houf[pos] = number;
            newgesture = houf;
        }

        private void OnEnable()
        {
            if (Level.Exists)
                mc = Level.Instance.player.GetComponent<MotionControl>();
        }
        public PromoteAsWalkrunSetup asWalkrunMask;
        /// <summary>
        /// Linear search by code; the first match decides, and an unknown code counts as not
        /// allowed.
        /// </summary>
        public bool IsGestureAllowed(int gesture)
        {
            for (int i = 0; i < gestures.Length; i++)
            {
                if (gestures[i].gesture == gesture)
                {
                    return gestures[i].isAllowed;
                }
            }
            return false;
        }



        /// <summary>
        /// Digits of the path being drawn; begin resets it to a single entry.
        /// </summary>
        public int[] newgesture;
        /// <summary>
        /// Chosen path: index 0 is the direction leaf picked in move, index 1 the child picked in
        /// resolveLeaf.
        /// </summary>
        public GesturatorLeaf[] gestureLeafs;
        public Gesture actualGesture;
        /// <summary>
        /// Code issued by end or passWaintingGesture: the gesture's alias when non-zero, otherwise
        /// its own code.
        /// </summary>
        public int gestureInt;
        public bool isnew;
        /// <summary>
        /// Gesture accepted by end but held back; processUsed or processCanceled issues it through
        /// passWaintingGesture.
        /// </summary>
        public Gesture waitingGesture;
        public ValueAnimator.ValAnimator gAnimator;
        public float debugAngle;
        public Color usedColor;
        public Color unusedColor;
        public Color defaultColor;
        /// <summary>
        /// Debug copy of the entry point that resolveLeaf measures from.
        /// </summary>
        public Vector2 vector;
        public RectTransform debugPoint;
        public Vector2 lastpos;

        public bool gestEnabled;
        public bool gestBlockedByTutorial;
        /// <summary>
        /// Pointer position at begin; move offsets root from here.
        /// </summary>
        private Vector2 startPosition;
        public Transform root;
        public int maxLevel;
        [HideInInspector]
        public int _direction;
        /// <summary>
        /// end is called every frame while not drawing, and its early return on END makes that
        /// cheap.
        /// </summary>
        void Update()
        {
            direction = mc == null ? 0 : (int)mc.direction;
            updateGestureAllow(gestureCheckPerFrame);
            // The player's menu is open while the pointer is held and closes on release.
            if (this == userGesturator && Input.GetMouseButton(0) != gestEnabled) setGestEnable(Input.GetMouseButton(0));
            if (gestEnabled && !gestBlockedByTutorial)
            {
                // Keeps calling move for 0.1 s after the last move even when the pointer is still,
                // and always calls it in END so a new press begins a gesture.
                if (lastpos != getMousePosition() || phase == GestPhase.END || Time.timeSinceLevelLoad - lastUpdate < 0.1f)
                {
                    move();
                }
                lastpos = getMousePosition();
            }
            else
            {
                end();
            }
        }

        /// <summary>
        /// Set when a GestureUsed arrives after release; it stops processCanceled from replaying
        /// the cancel visuals. resetGesturator clears it.
        /// </summary>
        private bool used;
        private float lastUpdate;
        public MotionControl mc;

        public static GesturatorRoot userGesturator = null;

        /// <summary>
        /// Round-robin index into gestures for updateGestureAllow.
        /// </summary>
        public int gesturetestcounter = 0;

        public void move()
        {
            lastUpdate = Time.timeSinceLevelLoad;
            if (phase == GestPhase.END)
            {
                begin();
            }
            else
            {
                // Drag distance in inches, pixels divided by dpi. The root moves opposite to the
                // drag by floatingEffect times max(0, log10(floatingEffectLog × distance) + 1).
                // With floatingEffectLog 0.2, drags up to 0.5 inch give no shift, and a 5 inch
                // drag gives a factor of 1.
                Vector2 differenceFormStartPositionInIss = (getMousePosition() - startPosition) / Screen.dpi;
                root.position = startPosition - floatingEffect * differenceFormStartPositionInIss.normalized * Mathf.Max(0, Mathf.Log10(floatingEffectLog * differenceFormStartPositionInIss.magnitude) + 1);
                disabledGesture = false;
                // Once a child leaf is resolved the path is complete for this frame; otherwise the
                // direction leaf is picked again below.
                if (gestureLeafs.Length > 0 && resolveLeaf())
                {

                }
                else
                {
                    // Falling back from a child leaf to direction picking deselects the child and
                    // keeps only the direction leaf.
                    if (gestureLeafs.Length == 2)
                    {
                        gestureLeafs[1].selected = false;
                        gestureLeafs = new GesturatorLeaf[] { gestureLeafs[0] };
                        gestureLeafs[0].setActual();
                    }
                    Vector2 pos = (Vector2)image.rectTransform.position;
                    Vector2 deltaTouchToRoot = getMousePosition() - pos;
                    // Angle measured clockwise from screen up: acos of the y component gives 0
                    // upward and 180 downward, and the left half is mirrored to 180..360.
                    angle = Mathf.Acos(deltaTouchToRoot.normalized.y) * 180f / Mathf.PI;
                    if (deltaTouchToRoot.x < 0)
                    {
                        angle = 360 - angle;
                    }
                    // Local index of the chosen direction leaf, separate from the direction field;
                    // -1 means none.
                    int direction = -1;
                    float minAngle = 360;
                    // Inside a third of bigPointRadius the pointer is in the root's dead zone and
                    // no leaf is chosen.
                    if (deltaTouchToRoot.magnitude > bigPointRadius / 3f)
                    {
                        setInPath();
                        SVGImporter.SVGImage svg = image as SVGImporter.SVGImage;
                        if (svg != null)
                        {
                            svg.vectorGraphics = inPath;
                        }
                        else
                        {
                            Image im = image as Image;
                            if (im != null)
                            {
                                im.sprite = inPathBitmap;
                            }
                        }
                        for (int i = 0; i < 8; i++)
                        {
                            // Leaf i sits at i × 45 degrees. DeltaAngle wraps, so a pointer at 350
                            // is 10 degrees from leaf 0.
                            float pomAngle = Mathf.Abs(Mathf.DeltaAngle(angle, i * 45));
                            if (pomAngle < minAngle)
                            {
                                // A leaf counts if it is allowed, or if the tutorial waits for its
                                // gesture or for a gesture whose first digit is this leaf's
                                // gesture. Only leafs within 50 degrees qualify, and the closest
                                // one wins.
                                if ((leafs[i].isAllowed()) || tutorial != null && (tutorial.waitingGesture == leafs[i].getGesture() || CaMath.intToDigits(tutorial.waitingGesture)[0] == leafs[i].getGesture()))
                                {
                                    if (pomAngle < 50)
                                    {
                                        direction = i;
                                        minAngle = pomAngle;
                                    }

                                }
                            }
                        }
                        // The pointer left the dead zone but no allowed leaf lies near its angle;
                        // end then cancels instead of issuing.
                        if (direction == -1)
                        {
                            disabledGesture = true;
                        }
                        else
                        {
                            setLeaf(leafs[direction], 0);
                        }
                    }
                    // Dead zone or no qualifying leaf: the root returns to its normal look and the
                    // path is cleared.
                    if (direction == -1)
                    {
                        setActual();
                        SVGImporter.SVGImage svg = image as SVGImporter.SVGImage;
                        if (svg != null)
                        {
                            svg.vectorGraphics = normal;
                        }
                        else
                        {
                            Image im = image as Image;
                            if (im != null)
                            {
                                im.sprite = normalBitmap;
                            }
                        }
                        gestureLeafs = new GesturatorLeaf[0];
                        for (int i = 0; i < leafs.Length; i++)
                        {
                            leafs[i].selected = false;
                        }
                    }
                }
            }

        }


        private Vector2 resolvePosition;
        public int lastGestureDirection;

        /// <summary>
        /// Puts leaf at position index of the path and drops everything deeper. Leafs after index
        /// and a replaced leaf at index are deselected, and earlier leafs are marked as in path.
        /// For example, path [A,B] with setLeaf(C,0) becomes [C] with B deselected, and A
        /// deselected unless it is C.
        /// </summary>
        public void setLeaf(GesturatorLeaf leaf, int index)
        {
            if (gestureLeafs.Length > index + 1)
            {
                for (int i = index + 1; i < gestureLeafs.Length; i++)
                {
                    gestureLeafs[i].selected = false;
                }
            }
            if (index < gestureLeafs.Length && gestureLeafs[index] != leaf) gestureLeafs[index].selected = false;

            if (gestureLeafs.Length != index + 1)
            {
                GesturatorLeaf[] pom = new GesturatorLeaf[index + 1];
                for (int i = 0; i < index; i++)
                {
                    pom[i] = gestureLeafs[i];
                    pom[i].setInPath();
                }
                pom[index] = leaf;
                gestureLeafs = pom;

            }
            else
            {
                gestureLeafs[index] = leaf;
            }

            leaf.selected = true;
        }

        [Inspect]
        public void countPointSize()
        {
            // The image is measured at unit scale and then hidden at zero scale; setGestEnable
            // scales it back to one when the pointer is pressed.
            transform.localScale = Vector3.one;
            Vector3[] corners = new Vector3[4];
            image.rectTransform.GetWorldCorners(corners);
            // World corners come as bottom-left, top-left, top-right, bottom-right, so this
            // difference is the rect's height; a height of 100 gives a radius of 60.
            Vector3 size = corners[0] - corners[1];
            size.z = 0;
            Debug.Log("size is " + size);
            bigPointRadius = (size.magnitude / 2) * 1.2f;
            transform.localScale = Vector3.zero;
        }
        public bool resolveLeaf()
        {

            // Entry point of the selected direction: the root centre pushed bigPointRadius along
            // that leaf's rotation.
            resolvePosition = (Vector2)image.rectTransform.position + (Vector2)(gestureLeafs[0].transform.rotation * new Vector3(bigPointRadius, 0, 0));
            Vector2 deltaTouchToPoint = getMousePosition() - resolvePosition;
            float gestureEntryDegree = gestureLeafs[0].transform.eulerAngles.z;
            // Converts the leaf's counter-clockwise z rotation into the clockwise-from-up angle
            // used above. For example, z 90 gives 0 (up) and z 180 gives 270 (left).
            gestureEntryDegree = gestureEntryDegree > 90 ? 450 - gestureEntryDegree : 90 - gestureEntryDegree;
            vector = resolvePosition;
            // Near the entry point the child choice is left open and move falls back to picking a
            // direction.
            if (deltaTouchToPoint.magnitude < bigPointRadius / 2)
            {
                return false;
            }
            angle = Mathf.Acos(deltaTouchToPoint.normalized.y) * 180f / Mathf.PI;
            if (deltaTouchToPoint.x < 0)
            {
                angle = 360 - angle;
            }
            // Angle relative to the leaf's direction, wrapped into -180..180; beyond 100 degrees
            // the pointer is heading back and no child is chosen.
            angle -= gestureEntryDegree;
            if (angle > 180)
            {
                angle -= 360;
            }
            else if (angle < -180)
            {
                angle += 360;
            }
            debugAngle = angle;
            if (Mathf.Abs(angle) > 100)
            {
                return false;
            }

            // Within 30 degrees of straight picks child 1; at 30 or more clockwise picks child 2;
            // at 30 or more counter-clockwise picks child 0.
            int dir = (Mathf.Abs(angle) < 30) ? 1 : (angle >= 30) ? 2 : 0;

            if ((gestureLeafs[0].leafs[dir].isAllowed() || tutorial != null && gestureLeafs[0].leafs[dir].getGesture() == tutorial.waitingGesture))
            {
                setLeaf(gestureLeafs[0].leafs[dir], 1);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Showing starts a 0.1 s real-time scale animation up from the zero scale set by
        /// countPointSize. Hiding only clears the flag, and Update then calls end.
        /// </summary>
        public void setGestEnable(bool enabled)
        {
            this.gestEnabled = enabled;
            image.enabled = true;

            if (enabled)
            {
                gAnimator.addAnimation(transform, new Scale(Vector3.one), 0.1f, null, 0, null, TimeType.RealTime);
            }
        }

        /// <summary>
        /// Prefers the first touch and falls back to the mouse.
        /// </summary>
        public virtual Vector2 getMousePosition()
        {
            return Input.touches != null && Input.touches.Length > 0 ? Input.touches[0].position : (Vector2)Input.mousePosition;
        }
        /// <summary>
        /// Zapocne gesturu
        /// </summary>
        public void begin()
        {
            // Only the level's own gesturator hides the tutorial finger and tells the player's
            // animator that a gesture is being drawn.
            if (Level.Exists && this == Level.Instance.gesturator)
            {
                GuiTutorialFinger.Instance.disable();
                mc.mp.SetBool(mc.mp.drawingGesture, true);
            }

            image.enabled = false;
            // Reset runs before the phase changes, so the previous path's leafs still get their
            // colours restored.
            resetGesturator();
            gAnimator.resetAll();
            phase = GestPhase.BEGIN;
            newgesture = new int[1];
            setActual();
            // The root jumps to the press point; move later offsets it from startPosition.
            root.position = getMousePosition();

            startPosition = getMousePosition();
            countChildByMouse();
        }
        [Inspect]
        public void printDeepLog()
        {
            Debug.Log(Gesture.getDeepLog());
        }

        /// <summary>
        /// Increments before use and wraps at the table length, so entry 0 is checked after the
        /// last one. With 10 gestures and count 4, a full cycle takes 2.5 frames.
        /// </summary>
        protected virtual void updateGestureAllow(int count)
        {
            for (int i = 0; i < count; i++)
            {
                gesturetestcounter++;
                if (gesturetestcounter == gestures.Length) gesturetestcounter = 0;
                gestures[gesturetestcounter].resolveIfAllowed(deepLog);
            }
        }

        /// <summary>
        /// Set by move when the pointer is outside the dead zone with no allowed leaf; it is
        /// cleared at the start of each move.
        /// </summary>
        private bool disabledGesture = false;

        /// <summary>
        /// Ukonci gesturu
        /// </summary>
        public virtual void end()
        {
            // Update calls this every frame while the pointer is up, so repeated calls must do
            // nothing.
            if (phase == GestPhase.END)
            {
                return;
            }
            phase = GestPhase.END;
            if (mc != null)
            {
                mc.mp.SetBool(mc.mp.drawingGesture, false);
            }
            // Starts from the root's own gesture; each leaf in the path then overrides it, so the
            // deepest leaf's gesture wins.
            actualGesture = gesture;
            for (int i = 0; i < gestureLeafs.Length; i++)
            {
                if (i == 0) lastGestureDirection = gestureLeafs[0]._number;
                gestureLeafs[i].setInPath();
                actualGesture = gestureLeafs[i].gesture;
                gAnimator.addAnimation(gestureLeafs[i].hoverImage.transform, new ValueAnimator.GraphicColor(new Color(1, 1, 1, 0.3f)), 1, null, 0, null, TimeType.RealTime);
            }

            // Re-evaluated just before its allowance fields are read below.
            if (actualGesture != null) actualGesture.resolveIfAllowed(false);

            gAnimator.addAnimation(hoverImage.transform, new ValueAnimator.GraphicColor(new Color(1, 1, 1, 0.3f)), 1, null, 0, null, TimeType.RealTime);

            setInPath();
            // An empty path issues code 0.
            if (gestureLeafs.Length == 0)
            {
                gestureInt = 0;
            }
            else
            {
                // An alias, when non-zero, is issued instead of the gesture's own code. A leaf
                // chosen only because the tutorial waits for it has no gesture; its path gives the code.
                gestureInt = actualGesture == null ? gestureLeafs[gestureLeafs.Length - 1].getGesture() : actualGesture.alias != 0 ? actualGesture.alias : actualGesture.gesture;
            }
            if (actualGesture != null) CLogger.LogFormat<GesturatorRoot>("Ending gesture {0} (alias {2}), step after {3} allowed by {1}", actualGesture.gesture, actualGesture.allowedByCondition, gestureInt, actualGesture.stepAfterState);

            bool gestureUsed = false;

            // Issued now when there is no gesture, allowedByCheckPosition is below 2, the
            // animator's newgesture flag is off, or the tutorial waits for a gesture. Otherwise
            // the gesture is kept in waitingGesture.
            if (actualGesture == null || actualGesture.allowedByCheckPosition < 2 || !mc.mp.GetBool(mc.mp.newgesture) || (tutorial != null && tutorial.waitingGesture != -1))
            {
                // Code 0 with the pointer pointed at a disallowed direction is treated as a
                // cancel.
                if (gestureInt == 0 && disabledGesture)
                {
                    gestureUsed = true;
                    processCanceled();
                }
                else
                {
                    if (tutorial != null)
                    {
                        // With the tutorial waiting for a specific code, a different code is
                        // cancelled and the hint is shown again. A waiting value of -2 cancels any
                        // gesture without showing the hint. A match clears the wait to -1.
                        if ((tutorial.waitingGesture != -1 && tutorial.waitingGesture != gestureInt) || tutorial.waitingGesture == -2)
                        {
                            gestureUsed = true;
                            isnew = true;
                            processCanceled();
                            if (tutorial.waitingGesture != -2)
                            {
                                tutorial.showGestureAgain(0.5f);
                            }
                        }
                        else
                        {
                            tutorial.waitingGesture = -1;

                        }

                    }
                    if (!gestureUsed)
                    {

                        // Issuing records the code, raises Newgesture and rebuilds checkPositions.
                        // This drops any earlier third slot and adds a new one when the gesture
                        // has a non-zero stepAfterState.
                        isnew = true;
                        GesturatorRecorder.record(gestureInt);
                        LevelOperations.Instance.call(new Newgesture(gestureInt));

                        if (actualGesture != null && actualGesture.stepAfterState != 0)
                            checkPositions = new CheckPosition[] { checkPositions[0], checkPositions[1], new CheckPosition(actualGesture.stepAfterState, actualGesture.destinationState, this) };
                        else
                            checkPositions = new CheckPosition[] { checkPositions[0], checkPositions[1] };
                    }

                }
                // Cleared on every path handled now, cancelled or issued, so an older waiting
                // gesture is not issued later.
                waitingGesture = null;
            }
            else
            {
                waitingGesture = actualGesture;
                CLogger.LogFormat<GesturatorRoot>("Adding gesture {0} as waiting", waitingGesture.gesture);
            }
            // An autoRun gesture starts running unless it was cancelled here; this also applies to
            // a gesture that was only put into waiting.
            if (mc != null && !mc.isRunning && !gestureUsed) if (actualGesture != null && actualGesture.autoRun) mc.isRunning = true;

        }

        /// <summary>
        /// Issues a code directly, without drawing, checking or recording; the path digits come
        /// from the code and checkPositions is left unchanged.
        /// </summary>
        public void SetForceGesture(int gesture)
        {
            newgesture = CaMath.intToDigits(gesture);
            isnew = true;
            gestureInt = gesture;
            LevelOperations.Instance.call(new Newgesture(gestureInt));
            CLogger.LogFormat("Force set gesture {0} ", gesture);

        }

        /// <summary>
        /// Issues the held gesture the same way end issues one at once: alias rule, checkPositions
        /// rebuild, event and recording.
        /// </summary>
        void passWaintingGesture()
        {
            actualGesture = waitingGesture;
            isnew = true;
            gestureInt = actualGesture.alias != 0 ? actualGesture.alias : actualGesture.gesture;
            if (waitingGesture.stepAfterState != 0)
                checkPositions = new CheckPosition[] { checkPositions[0], checkPositions[1], new CheckPosition(waitingGesture.stepAfterState, waitingGesture.destinationState, this) };
            else
                checkPositions = new CheckPosition[] { checkPositions[0], checkPositions[1] };
            waitingGesture = null;
            LevelOperations.Instance.call(new Newgesture(gestureInt));
            GesturatorRecorder.record(gestureInt);
        }

        [Inspect]
        public virtual void processUsed()
        {

            // A held gesture takes priority, and when one is issued the used feedback is not
            // shown.
            if (waitingGesture != null && waitingGesture.gesture != 0)
            {
                passWaintingGesture();
                CLogger.LogFormat<GesturatorRoot>("Use waiting gesture after previous gesture used.");
            }
            else
            {
                // Feedback only after release: the path and root take usedColor, the root shrinks
                // to 0.4 and the hover images fade out over 0.3 s.
                if (phase == GestPhase.END)
                {
                    used = true;
                    for (int i = 0; i < gestureLeafs.Length; i++)
                    {
                        gestureLeafs[i].hoverImage.color = usedColor;
                        gestureLeafs[i].image.color = usedColor;
                        gAnimator.addAnimation(gestureLeafs[i].transform, new MultiValue(new Scale(Vector3.one * 1f)), 0.3f, null, 0, null, TimeType.RealTime);
                        gAnimator.addAnimation(gestureLeafs[i].hoverImage.transform, new MultiValue(new GraphicColor(new Color(1, 1, 1, 0))), 0.3f, null, 0, null, TimeType.RealTime);
                    }
                    image.color = usedColor;
                    hoverImage.color = usedColor;
                    gAnimator.addAnimation(transform, new MultiValue(new Scale(Vector3.one * 0.4f)), 0.3f, null, 0, null, TimeType.RealTime);
                    gAnimator.addAnimation(hoverImage.transform, new MultiValue(new GraphicColor(new Color(1, 1, 1, 0))), 0.3f, null, 0, null, TimeType.RealTime);
                }
            }
        }

        [Inspect]
        public virtual void processCanceled()
        {
            // Same priority as processUsed: a held gesture is issued instead of the cancel
            // feedback.
            if (waitingGesture != null && waitingGesture.gesture != 0)
            {
                passWaintingGesture();
                CLogger.LogFormat<GesturatorRoot>("Use waiting gesture after previous gesture canceled.");
            }
            else
            {
                // Skipped once the gesture was marked used; otherwise everything fades to
                // transparent and shrinks to 0.45 over 0.3 s.
                if (phase == GestPhase.END && !used)
                {
                    for (int i = 0; i < gestureLeafs.Length; i++)
                    {
                        gestureLeafs[i].image.color = unusedColor;
                        gestureLeafs[i].hoverImage.color = unusedColor;
                        gAnimator.addAnimation(gestureLeafs[i].transform, new MultiValue(new GraphicColor(new Color(1, 1, 1, 0)), new Scale(Vector3.one * 0.45f)), 0.3f, null, 0, null, TimeType.RealTime);
                        gAnimator.addAnimation(gestureLeafs[i].hoverImage.transform, new MultiValue(new GraphicColor(new Color(1, 1, 1, 0))), 0.3f, null, 0, null, TimeType.RealTime);
                    }
                    image.color = unusedColor;
                    hoverImage.color = unusedColor;
                    gAnimator.addAnimation(transform, new MultiValue(new GraphicColor(new Color(1, 1, 1, 0)), new Scale(Vector3.one * 0.45f)), 0.3f, null, 0, null, TimeType.RealTime);
                    gAnimator.addAnimation(hoverImage.transform, new MultiValue(new GraphicColor(new Color(1, 1, 1, 0))), 0.3f, null, 0, null, TimeType.RealTime);
                }
            }
        }
        [Inspect]
        public void resetGesturator()
        {

            // Zero-length animations restore defaultColor at once on the old path before it is
            // cleared.
            used = false;
            setHiddenImmediate();
            for (int i = 0; i < gestureLeafs.Length; i++)
            {
                gAnimator.addAnimation(gestureLeafs[i].transform, new GraphicColor(defaultColor), 0, null, 0, null, TimeType.RealTime);
                gAnimator.addAnimation(gestureLeafs[i].hoverImage.transform, new GraphicColor(defaultColor), 0, null, 0, null, TimeType.RealTime);
            }
            gestureLeafs = new GesturatorLeaf[0];
            setActual();
            gAnimator.addAnimation(transform, new GraphicColor(defaultColor), 0, null, 0, null, TimeType.RealTime);
            gAnimator.addAnimation(hoverImage.transform, new GraphicColor(defaultColor), 0, null, 0, null, TimeType.RealTime);
            root.localScale = Vector3.one;
        }

        /// <summary>
        /// The root is not a step of the path: it reports level -1 and gesture 0.
        /// </summary>
        public override int getLevel()
        {
            return -1;
        }

        public void exitLeaf()
        {
        }

        public override int getGesture()
        {
            return 0;
        }

        /// <summary>
        /// Maps each digit of a positive code, most significant first. The first digit d becomes 10
        /// − d, except 1, which stays. Every later digit becomes 4 − d. For example, 32 becomes 72
        /// and 813 becomes 231; zero or negative input gives 0.
        /// </summary>
        public static int flipGesture(int gesture)
        {
            List<int> digits = new List<int>();
            while (gesture > 0)
            {
                digits.Add(gesture % 10);
                gesture = gesture / 10;
            }
            digits.Reverse();
            int flippedGesture = 0;
            int ratio = 1;

            for (int i = digits.Count - 1; i >= 0; i--)
            {
                if (i == 0)
                {
                    digits[i] = digits[i] != 1 ? 10 - digits[i] : digits[i];
                }
                else
                {
                    digits[i] = 4 - digits[i];
                }
                flippedGesture += digits[i] * ratio;
                ratio *= 10;
            }
            return flippedGesture;
        }

        /// <summary>
        /// Rebuilds the terrain matcher from the player's terrain when mc exists and passes this
        /// root to every gesture. Because the array is static, each root that runs this passes
        /// itself to the same gesture objects.
        /// </summary>
        public void sendContext()
        {
            if (mc != null)
            {
                tm = new TerrainMatcher(mc.terrain, mc.col, mc);
            }
            for (int i = 0; i < gestures.Length; i++)
            {
                gestures[i].setContext(this);
            }
        }

        private Gesture newGesture()
        {
            return new Gesture(this);
        }

        public virtual void OnDrawGizmos()
        {

            // Moves the debug marker to the last entry point computed by resolveLeaf.
            if (debugPoint != null)
            {
                debugPoint.position = resolvePosition;
            }

            if (Level.Exists)
            {
                int i = 0;
                foreach (CheckPosition checkPosition in checkPositions)
                {
                    Gizmos.color = Color.magenta;
                    // Each check position is drawn 0.3 higher than the previous one, so positions
                    // sharing a step stay distinguishable.
                    Vector3 unitPos = CollisionResolver.toWorldPos(CollisionResolver.getPositionAngle(checkPosition.step), checkPosition.height + 0.1f + 0.3f * i);
                    Gizmos.DrawCube(unitPos, 0.2f * Vector3.one);
                    i++;
                }



            }
        }
    }
}
