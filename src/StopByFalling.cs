/*
 * Watches, while an animator state runs, whether the character's hands reach the upper corner of
 * the falling part on top of the column ahead, and fires one of two animator triggers. Entering
 * the state caches the motion, terrain and collision objects and picks two hand points. Each
 * update then compares the averaged hand height against that corner, throttled by the time of the
 * last trigger.
 */
using UnityEngine;

public class StopByFalling : StateMachineBehaviour
{
    public float minHandOverToCorner;
    public float maxHandOverToCorner = 1f;
    public float distanceMultiplicator = 1f;

    private MotionControl mc;
    private TerrainGenerator terrain;
    private PredictionCircleTerrainScanner ts;
    private PointCollisionController controller;
    private PointCollisionController.Point[] hands;
    private int parameter = Animator.StringToHash("drawingGesture");

    private bool inited;
    private float lastCall;
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Setup runs only on the first entry; later entries reuse the cached references and hands.
        if (!inited)
        {
            Debug.Log("zqq---StopByFalling---OnStateEnter-");
            mc = animator.GetComponent<MotionControl>();
            terrain = Level.Instance.terrain;
            ts = mc.terrain;
            controller = mc.controller;

            // Takes the first two parts flagged as hands, in the controller's order, and stops
            // scanning once both are found.
            hands = new PointCollisionController.Point[2];
            for (int i = 0, j = 0; i < controller.parts.Length; i++)
            {
                if (controller.parts[i].hand)
                {
                    hands[j] = controller.parts[i];
                    j++;
                }
                if (j == 2)
                    break;
            }

            inited = true;
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // lastCall changes only when a trigger fires, so checks run every frame until one fires
        // and then pause for two seconds; since lastCall starts at 0, nothing is checked during
        // the first two seconds after level load.
        if (lastCall + 2 < Time.timeSinceLevelLoad)
        {
            // Adds the direction's integer value to the corrected step and normalises the result
            // to pick the column being checked.
            var currentStep = CollisionResolver.normalizeStep(mc.stepCorrected + (int)mc.direction);
            var stack = terrain.activeColumns.activeFallings[currentStep];
            PartHandler topPart = stack.Peek();

            if (topPart != null)
            {
                // Converts the angular gap between the first hand and the checked column into a
                // length, which is scaled by distanceMultiplicator and subtracted from the
                // averaged hand height.
                float correctionFactor = Mathf.DeltaAngle(hands[0].lastData.posAngle, CollisionResolver.getPositionAngle(currentStep)) * CollisionResolver.angleToLength;
                float handeHeight = (hands[0].point.position.y + hands[1].point.position.y) / 2f - correctionFactor * distanceMultiplicator;
                float cornerHeight;
                // Moving left uses the first height entry of the part's current rotation, any
                // other direction uses the last, each offset by the part's world y.
                if (mc.direction == MotionControl.Direction.Left)
                {
                    cornerHeight = topPart.part.heights[topPart.rotation][0] + topPart.transform.position.y;
                }
                else
                {
                    cornerHeight = topPart.part.heights[topPart.rotation][topPart.part.heights[topPart.rotation].Length - 1] + topPart.transform.position.y;
                }

                float topHeight = topPart.transform.position.y;

                Debug.DrawLine(new Vector3(hands[0].point.position.x,          handeHeight, hands[0].point.position.z),
                               new Vector3(hands[0].point.position.x, cornerHeight, hands[0].point.position.z), Color.red);

                // True when the hand sits strictly between minHandOverToCorner and
                // maxHandOverToCorner above the corner; e.g. with 0 and 1 and a corner at 5, a
                // hand height of 5.4 fires universal1.
                if (handeHeight - maxHandOverToCorner < cornerHeight &&
                    handeHeight - minHandOverToCorner > cornerHeight)
                {
                    mc.mp.SetTrigger(mc.mp.universal1);
                    lastCall = Time.timeSinceLevelLoad;
                }
                else
                if (topHeight < handeHeight &&
                     handeHeight < cornerHeight)
                {
                    mc.mp.SetTrigger(mc.mp.universal2);
                    lastCall = Time.timeSinceLevelLoad;
                }
            }
        }
    }
}
