/*
 * Moves a character around a circular level and feeds the results back to its Animator. On each IK
 * pass for layer 0, OnAnimatorIK takes the animator's root delta or an override and chooses
 * between animated and kinetic forward motion. It converts that motion into an angle on a circle
 * of radius level.radius, eases it toward hand or foot contact points, and drops it by gravity no
 * further than the ground distance, storing the result in worldMove. LateUpdate adds worldMove to
 * the transform, measures real speed from body motion and writes the animator parameters through
 * mp. Most state lives in data behind properties, and init must run before the IK pass.
 */
using UnityEngine;
using System;
using PridaVia;

using Gesturator;
using AdvancedInspector;

public class MotionControl : MonoBehaviour {
	[GroupAttribute("Override move", "list", -9, 1.0f, 0.5f, 0.5f, 0.6f)]
	public bool overrideMove = false;
	[GroupAttribute("Override move")]
	public Vector3 overridedDeltaPosition = Vector3.zero;

	[GroupAttribute("Debugging", "list", -9, 1.0f, 0.5f, 0.5f, 0.6f)]
	public bool debugTest = false;
	[GroupAttribute("Debugging")]
	public bool debugDisableRunTriggers = false;
	[HideInInspector, SerializeField]
	private bool _displayDebugText = false;
	/// <summary>
	/// The setter keeps the serialized backing field and the static displayDebugText in step; the
	/// static is shared by every instance, so the last value set wins.
	/// </summary>
	[InspectAttribute, GroupAttribute("Debugging")]
	public bool DisplayDebugText {
		get { return _displayDebugText; }
		set {
			_displayDebugText = value;
			displayDebugText = value;
		}
	}
	[HideInInspector]
	public static bool displayDebugText = false;
	[GroupAttribute("Debugging")]
	public string debugText;

	[NonSerialized, HideInInspector]
	public Transform plTrans;
	GameObject player;
	public float time = 0.0f;
	[HideInInspector]
	public Animator animator;
	public PointCollisionController controller;

	[SerializeField]
	private Level level;

	public int actualState = 0;
	/// <summary>
	/// Hash of the animator state "WalkRun"; OnAnimatorIK compares actualState against it to set
	/// inWalkRun.
	/// </summary>
	public static int walkRunState = Animator.StringToHash("WalkRun");

	[InspectAttribute, GroupAttribute("Parametry")]
	public float positionAngle {
		get { return data.positionAngle; }
		set { data.positionAngle = value; }
	}
	[InspectAttribute, GroupAttribute("Parametry")]
	public float stepPosition {
		get { return data.stepPosition; }
		set { data.stepPosition = value; }
	}
	/// <summary>
	/// directionAngle maps Left to 180 degrees and Right to 0; the values 1 and -1 themselves are
	/// not used as numbers in this class.
	/// </summary>
	public enum Direction {
		Left = 1,
		Right = -1
	}
	[HideInInspector]
	public Gesturator.GesturatorRoot gesture;
	[HideInInspector]
	public MotionControl.Direction realDirection = Direction.Right;
	[HideInInspector]
	public PredictionCircleTerrainScanner terrain;
	public JumpResolver jumpResolver;
	[HideInInspector]
	public Direction direction {
		get { return correctAngle ? data.direction : (realDirection == Direction.Left ? Direction.Right : Direction.Left); }
		set {
			data.direction = value; 
			realDirection = value;
		}
	}
	[HideInInspector]
	public float directionAngle {
		get { return direction == Direction.Left ? 180 : 0; }
	}
	[ExpandableAttribute(false), GroupAttribute("Nastaveni", 1.0f, 1.0f, 0.0f, 0.3f)]
	public Transform[] foots;
	[ExpandableAttribute(false), GroupAttribute("Nastaveni")]
	public Transform head, reference;

	/// <summary>
	/// Set to 1 when setAngle switches correction from off to on, then lowered by 3 * deltaTime *
	/// animatorSpeed each IK pass, so at animatorSpeed 1 the heading blends over about a third of a
	/// second.
	/// </summary>
	private float correctAngleBlend;
	private float lastturn;

	[InspectAttribute(-5)]
	public Alignator alignData;

	[InspectAttribute, GroupAttribute("Stav triggeru")]
	public bool correctAngle {
		get { return data.correctAngle; }
		set { data.correctAngle = value; }
	}
	[InspectAttribute, GroupAttribute("Parametry")]
	public float footsOrder {
		get { return data.footsOrder; }
		set { data.footsOrder = value; }
	}

	[InspectAttribute, GroupAttribute("Parametry")]
	public bool isRunning {
		get { return data.isRunning; }
		set { data.isRunning = value; } 
	}
	[InspectAttribute, GroupAttribute("Parametry")]
	public float realSpeed = 0.0f;
	[InspectAttribute, GroupAttribute("Parametry")]
	public float realSpeedSmoothed = 0.0f;

	[InspectAttribute, GroupAttribute("Stav triggeru")]
	public bool gravity { 
		get { return data.gravity; }
		set { data.gravity = value; }
	}
	/// <summary>
	/// Also pushes the flag into controller.alignHand, so controller must be set (by init) before
	/// this setter is used.
	/// </summary>
	[InspectAttribute, GroupAttribute("Stav triggeru")]
	public bool snapHands {
		get { return data.snapHands; }
		set { 
			data.snapHands = value;
			controller.alignHand = value;
		}
	}
	[InspectAttribute, GroupAttribute("Stav triggeru")]
	public bool snapFoots {
		get { return data.snapFoots; }
		set { 
			data.snapFoots = value;
			controller.alignFoot = value;
		}
	}
	[InspectAttribute, GroupAttribute("Stav triggeru")]
	public bool kineticSpeed {
		get { return data.kineticSpeed; }
		set { data.kineticSpeed = value; }
	}
	[InspectAttribute, GroupAttribute("Stav triggeru")]
	public bool forceKinetic {
		get { return data.forceKinetic; }
		set { data.forceKinetic = value; }
	}
	[InspectAttribute, GroupAttribute("Parametry")]
	public float speed {
		get { return data.speed; }
		set { data.speed = value; }
	}
	float correction = 0.0f;
	[InspectAttribute, GroupAttribute("Parametry")]
	public float animatorSpeed = 1.0f;
	[InspectAttribute, GroupAttribute("Stav triggeru", -8)]
	public bool syncSpeed {
		get { return data.syncSpeed; }
		set { data.syncSpeed = value; }
	}
	[InspectAttribute, GroupAttribute("Nastaveni")]
	public float kineticDrag = 1.0f;

	public bool speedBoost = false;

	[InspectAttribute, GroupAttribute("Parametry")]
	public bool newgesture {
		get { return data.newgesture; }
		set { data.newgesture = value; }
	}
	[InspectAttribute, GroupAttribute("Parametry", -7)]
	public float distanceToGround {
		get { return data.distanceToGround; }
		set { data.distanceToGround = value; }
	}
	[InspectAttribute, GroupAttribute("Parametry")]
	public float fallingTimeSmoothed {
		get { return data.fallingTimeSmoothed; }
		set { data.fallingTimeSmoothed = value; }
	}
	[InspectAttribute, GroupAttribute("Parametry")]
	public bool inFallSmoothed {
		get { return data.inFallSmoothed; }
		set { data.inFallSmoothed = value; }
	}
	[SerializeField]
	public MotionControlData data;

	[InspectAttribute, GroupAttribute("Nastaveni", -10)]
	public float IKLerpSpeed = 20.0f;

	private Vector3 lastTransformPosition;

	[SerializeField, HideInInspector]
	public MotionParam mp;

	[HideInInspector]
	public CollisionResolver col;

	private Vector3 fromGravity;
	private Vector3 lastFromGravityCorrection;

	[ExpandableAttribute(false), GroupAttribute("Nastaveni")]
	public Rigidbody rigid;

	public float gravityStrength = 9.5f;

	private Vector3 lastMassPosition;

	private float fallingTime = 0.0f;
	private bool inFall = false;

	public int stepCorrected;
	public bool inWalkRun = true;
	public bool connectedToGroud = false;
	public int floor = 0;

	private float[] goaltarget = new float[4];
	private float[] lastgoaltarget = new float[4];
	private Vector3[] IKPositions = new Vector3[4];
	private Quaternion[] IKRotations = new Quaternion[4];
	private Vector3[] beforeIKPositions = new Vector3[4];
	private bool[] IKVerticallHistory = new bool[4];
	[GroupAttribute("Nastaveni")]
	public float maxSpeed = 2.0f;
	[GroupAttribute("Nastaveni")]
	public float maxBoostSpeed = 10.0f;

	/// <summary>
	/// Per-frame change of the body's height above the transform; it is added to the gravity drop
	/// so that a rising or falling body is followed.
	/// </summary>
	private float massPivotDelta = 0.0f;
	private float lastMassPivotDistance = 0.0f;
	private bool partcorrection = false;
	private Vector3 massDirection = Vector3.zero;
	public Vector3 massDirectionSmoothed = Vector3.zero;
	public float massDirectionSmoothness = 6.0f;

	private Vector3 lastReferenceRotation = Vector3.zero;

	[NonSerialized]
	private bool inited = false;

	private float velocity = 0.0f;

	private Vector3 worldMove;
	public Vector3 localMove;

	private bool lastIsMatchingTarget = false;

	/// <summary>
	/// Runs init first, because the other calls need plTrans and mp; turnCheck then snaps the
	/// rotation to reference and starts the angle blend.
	/// </summary>
	void OnEnable() {
		init();
		correctAngle = true;
		gravity = true;
		turnCheck();
	}

	private void setActualHash(PlayerStateChange data) {
		actualState = data.hash;
	}
	/// <summary>
	/// A new transition also stops any running target match, so the match does not carry over into
	/// the next state.
	/// </summary>
	private void setActualHash(PlayerStartTransition data){
		actualState = data.hash;
		if(animator.isMatchingTarget){
			animator.InterruptMatchTarget(false);
			CLogger.Log<Matcher>("Interrupting match due to state change.");
		}
	}

	/// <summary>
	/// The inited guard makes repeated enables skip the lookups and event subscriptions. animator
	/// is not fetched here and must already be assigned, or reading bodyPosition fails.
	/// </summary>
	void init() {
		if (inited) {
			return;
		}
		if (!player) {
			player = this.gameObject;
		}
		plTrans = player.transform;
		controller = GetComponent<PointCollisionController>();
		level = Level.Instance;
		if (col == null)
			col = UnityEngine.GameObject.FindObjectOfType<CollisionResolver>();
		terrain = GetComponent<PredictionCircleTerrainScanner>();
		jumpResolver = GetComponent<JumpResolver>();
		controller = GetComponent<PointCollisionController>();

		lastTransformPosition = plTrans.position;
		lastMassPosition = animator.bodyPosition;

		LevelOperations.Instance.subscribe<Newgesture>(applyGesture);
		LevelOperations.Instance.subscribe<PlayerStartTransition>(setActualHash);
		LevelOperations.Instance.subscribe<PlayerStateChange>(setActualHash);

		mp = new MotionParam(animator);
		inited = true;
	}

	private Vector3 deltaPosition;
	/// <summary>
	/// Defining OnAnimatorMove, even with an empty body, stops Unity from applying root motion
	/// itself, so the only movement is worldMove applied in LateUpdate.
	/// </summary>
	private void OnAnimatorMove() {	}
	
	int motionBugCounter = 0;

	void OnAnimatorIK(int layerIndex) {
		if (layerIndex != 0)
			return;
		// The override delta is used only while no target match runs; during a match the
		// animator's delta always wins.
		deltaPosition = (overrideMove && !animator.isMatchingTarget) ?
			overridedDeltaPosition : animator.deltaPosition;
		// Steps longer than 1 unit are dropped: worldMove is zeroed, so LateUpdate moves nothing
		// this frame.
		if (deltaPosition.magnitude > 1)
		{
			CLogger.Log<Matcher>("Too big step, ignoring move at this frame.");
			worldMove = Vector3.zero;
			return;
		}

		// Grounded means at least one part's last collision mode is vertical or diagonal. Pre-IK
		// positions are saved for the contact correction further down.
		connectedToGroud = false;
		for(int i = 0; i < controller.parts.Length; i++){
			controller.parts[i].positionBeforeIk = controller.parts[i].point.position;
			var mode = controller.parts[i].lastData.mode;
			connectedToGroud |= (mode == CollisionResolver.mode.vertical || mode == CollisionResolver.mode.diagonal);
		}

		inWalkRun = actualState == walkRunState;

		// The timer starts at 0 on the first airborne frame and then grows by deltaTime *
		// animatorSpeed; any grounded frame ends the fall.
		if (!connectedToGroud && distanceToGround > 0.02f && gravity) {
			if (!inFall) {
				inFall = true;
				fallingTime = 0;
			} else {
				fallingTime += Time.deltaTime * animatorSpeed;
			}
		} else {
			inFall = false;
		}

		// Hysteresis: the flag turns on only after more than 0.15 units of height and 0.1 s of
		// falling, then stays on while inFall holds. For example, at 0.3 height it is false after
		// 0.05 s and true after 0.12 s until landing.
		inFallSmoothed = inFall && (inFallSmoothed || (distanceToGround > 0.15f && fallingTime > 0.1f));
		if (inFallSmoothed) {
			fallingTimeSmoothed = fallingTime;
		}

		float pivotDistance = animator.bodyPosition.y - plTrans.position.y;
		massPivotDelta = pivotDistance - lastMassPivotDistance;
		lastMassPivotDistance = pivotDistance;

		// Body velocity in units per second. Smoothing moves it by a factor of deltaTime *
		// massDirectionSmoothness * animatorSpeed, about 0.1 per frame at 60 fps with the default
		// of 6.
		massDirection = (animator.bodyPosition - lastMassPosition) / Time.deltaTime;
		lastMassPosition = animator.bodyPosition;

		massDirectionSmoothed = Vector3.Lerp(massDirectionSmoothed, massDirection, Time.deltaTime * massDirectionSmoothness * animatorSpeed);
		
		positionAngle = CollisionResolver.getPositionAngle(plTrans.position);
		// The sign is +1 when foot 1 is higher or level with foot 0, otherwise -1, and it is then
		// scaled by the local z offset: with s=1 and z=0.3 the result is 1.3; with s=-1 and z=0.3
		// it is (-0.3+1)*-1 = -0.7.
		Vector3 locFoots = plTrans.InverseTransformDirection(foots[0].position - foots[1].position);
		footsOrder = Mathf.Sign(foots[1].position.y - foots[0].position.y);
		footsOrder = (footsOrder * locFoots.z + 1) * footsOrder;
		mp.SetFloat(mp.footsOrder, footsOrder);

		localMove = Vector3.zero;
		// Unless forceKinetic locks it, kinetic mode is on when airborne (ground above 0.2 or a
		// smoothed fall), with no target match, no override and no part correction.
		if(!forceKinetic){
			kineticSpeed = ((distanceToGround > 0.2 || inFallSmoothed)
				&& !animator.isMatchingTarget
				&& !overrideMove) 
				&& !partcorrection;
		}


		// In kinetic mode forward motion coasts on the smoothed speed minus drag and is clamped so
		// it never crosses zero. For example, speed 2, drag 1 and dt 0.02 give (2-0.02)*0.02 =
		// 0.0396 units.
		if (kineticSpeed) {
			if(realSpeedSmoothed > 0.0f ){
				localMove = new Vector3(0f, 0f, Mathf.Max(0.0f, (realSpeedSmoothed - kineticDrag * Time.deltaTime) * Time.deltaTime));
			} else {
				localMove = new Vector3(0f, 0f, Mathf.Min(0.0f, (realSpeedSmoothed + kineticDrag * Time.deltaTime) * Time.deltaTime));
			}
			localMove.y = deltaPosition.y;
		} else {
			localMove = plTrans.InverseTransformDirection(deltaPosition);
		}

		Quaternion deltaRotation = this.animator.deltaRotation;

		// With gravity active, the animated vertical motion is discarded; the gravity step below
		// supplies the height instead.
		if (gravity && !animator.isMatchingTarget && !overrideMove) {
			localMove.y = 0;

		}

		mp.SetFloat(mp.deltaY, massDirection.y);

		// Converts forward distance into degrees around the circle and negates it for Left. For
		// example, z=0.5 with circleSteps=100 gives 1.8 degrees.
		float angleModif = (realDirection != Direction.Left ?
			(localMove.z / level.circleSteps) * 360.0f : -(localMove.z / level.circleSteps) * 360.0f);
		Vector3 calculatedPosition = plTrans.position;

		// Without angle correction the animator's rotation and raw delta are applied freely, and
		// the point is then normalized by CollisionResolver.
		if (!correctAngle) {
			//bezi po kruhu bez natoceni a orientovani
			plTrans.Rotate(deltaRotation.eulerAngles);
			calculatedPosition += (deltaPosition);
			calculatedPosition = CollisionResolver.normalizePoistion(calculatedPosition);
		} else {
			//bezi po kruhu a hlida se jeho natoceni a orientovani
			Vector3 newEuler = Vector3.zero;
			// The heading follows the circle position plus the step angle, offset by
			// directionAngle. x and z are then recomputed on the circle so the character never
			// leaves the radius.
			newEuler.y = -positionAngle + angleModif - directionAngle;

			// LerpAngle handles the wrap past 360 while the heading blends from the animator's
			// rotation toward the circle heading.
			if (correctAngleBlend > 0.0f) { //lerpuje se na clastu ze stepu kvuli 360 stupnum
				plTrans.Rotate(deltaRotation.eulerAngles);
				newEuler.y = Mathf.LerpAngle(newEuler.y, plTrans.localEulerAngles.y, correctAngleBlend);
				correctAngleBlend -= Time.deltaTime * 3 * animatorSpeed;
			}
			plTrans.localEulerAngles = newEuler;
			calculatedPosition.y += localMove.y;
			calculatedPosition.x = Mathf.Cos(((positionAngle + angleModif) * Mathf.Deg2Rad)) * level.radius;
			calculatedPosition.z = Mathf.Sin((positionAngle + angleModif) * Mathf.Deg2Rad) * level.radius;
		}

		fromGravity = calculatedPosition;
		correction = 0f;
		partcorrection = false;

		distanceToGround = float.MaxValue;
		bool isOnTerrain = col.isOnTerrain(CollisionResolver.getStep(positionAngle), floor);

		Vector3 ikDirection = Vector3.zero;
		PointCollisionController.Point tPoint = null;
		float heightFloor = float.MaxValue;
		float minTerrainDistance = 10.0f;
		// The contact search runs when off terrain or snapping hands. It uses hand or foot parts
		// in vertical mode within 0.1 of the surface; hands must also be above -0.1, and feet must
		// be flagged to stay. The last qualifying part sets ikDirection, while heightFloor keeps
		// the smallest distance.
		if (!isOnTerrain || snapHands) {
			var trigger = 0.1f;
			for (var i = 0; i < controller.parts.Length; i++) {
				var point = controller.parts[i];
				if(!point.root)
					minTerrainDistance = Mathf.Min(minTerrainDistance, point.vTerrainDistance);
				if (!(point.hand || point.foot))
					continue;
				if (point.vTerrainDistance < trigger && point.lastData.mode == CollisionResolver.mode.vertical ) {
					if(point.hand && point.vTerrainDistance > -trigger || (point.foot && (point.shoudStayOnThisPoint || point.stayOnThisPoint))){
						ikDirection = point.positionBeforeIk - fromGravity;
						heightFloor = Mathf.Min(heightFloor, point.vTerrainDistance);
						Debug.DrawLine(point.point.position, point.point.position + Vector3.up, Color.red);
						tPoint = point;
					}
				}
			}
		}

		// The correction moves toward ikDirection at IKLerpSpeed * animatorSpeed units per second,
		// for example 20*0.02 = 0.4 units per frame. positionAngle is then taken from the
		// corrected point.
		lastFromGravityCorrection = Vector3.MoveTowards(lastFromGravityCorrection, ikDirection, Time.deltaTime * IKLerpSpeed * animatorSpeed);
		fromGravity += lastFromGravityCorrection;
		positionAngle = CollisionResolver.getPositionAngle(fromGravity);

		int lastStep = stepCorrected;
		stepCorrected = CollisionResolver.getStep(positionAngle);
		int stepsMoved = Mathf.Abs(stepCorrected - lastStep);
		// Jumps of more than two steps are logged, except a difference of circleSteps-1, which is
		// the wrap between the last and first step.
		if (stepsMoved > 2 && stepsMoved != level.circleSteps - 1) {
			Debug.Log("#Step corrected# changed from " + lastStep + " to " + stepCorrected);
		}
		stepPosition = CollisionResolver.getStepPosition(positionAngle, directionAngle);
		mp.SetFloat(mp.stepPosition, stepPosition);
		floor = CollisionResolver.heightToStepHeight(fromGravity.y);

		float heightPivot = getPivotGround();

		// The ground distance is the lower of the pivot and contact heights, never below 0.
		distanceToGround = Mathf.Max(0f, Mathf.Min(heightPivot, heightFloor));
		mp.SetFloat(mp.ground, distanceToGround);
		mp.SetFloat(mp.groundPivot, heightPivot);

		Debug.DrawLine(fromGravity, fromGravity - new Vector3(0, distanceToGround, 0), Color.blue);

		// The drop is velocity*dt plus massPivotDelta, clamped to between 0 and distanceToGround,
		// so gravity never lifts the character or pushes it below ground. For example, velocity 2,
		// dt 0.02 and delta 0 give 0.04.
		if (!animator.isMatchingTarget && !overrideMove && gravity) {
			velocity = -massDirectionSmoothed.y + gravityStrength * Time.deltaTime * animatorSpeed;
			calculatedPosition.y -= Mathf.Min(Mathf.Max(velocity * Time.deltaTime + massPivotDelta, 0), distanceToGround);
		}

		// When not running, speed decays by (speed+5)*dt: 2 becomes 1.86 at dt 0.02. When running,
		// it moves toward maxBoostSpeed if boosted in WalkRun, otherwise toward maxSpeed, at the
		// same rate.
		if (!isRunning) {
			speedBoost = false;
			speed = Mathf.Max(0, speed - (speed + 5.0f) * Time.deltaTime);
		} else if (isRunning) {
			speed = Mathf.MoveTowards(speed, (speedBoost && inWalkRun ? maxBoostSpeed : maxSpeed), (speed + 5.0f) * Time.deltaTime);
		}
		// Once the animator's newgesture bool is false, the gesture parameter is cleared to -1,
		// and GestureUsed is raised if the cleared value was the last gesture sent.
		if (!mp.GetBool(mp.newgesture)) {
			int lastGestureInt = mp.GetInteger(mp.gesture);
			mp.SetInteger(mp.gesture, -1);
			newgesture = false;
			if(lastGestureInt == lastSendedGesture){
				LevelOperations.Instance.call<GestureUsed>(BelderaEvent<GestureUsed>.Default);
			}
		}

		// worldMove is the gap from the current position to the target, filtered by
		// controller.calculateMove; an override replaces it with overridedDeltaPosition.
		worldMove = calculatedPosition - plTrans.position;
		worldMove = controller.calculateMove(!overrideMove ? worldMove : overridedDeltaPosition, overrideMove || (animator.isMatchingTarget && !alignData.checkCollision));

		// If the pivot stays more than 1.5 below ground for over 30 consecutive IK passes, the
		// character is lifted by 60% of the depth: -2 gives +1.2.
		if (heightPivot < -1.5) {
			motionBugCounter++;
			if (motionBugCounter > 30) {
				plTrans.position += new Vector3(0f, -heightPivot * 0.6f, 0f);
			}
		} else {
			motionBugCounter = 0;
		}

		// On the frame a target match ends, MatchEnd is raised and overrideMove is cleared.
		if (lastIsMatchingTarget && !animator.isMatchingTarget) {
			LevelOperations.Instance.call<MatchEnd>(BelderaEvent<MatchEnd>.Default);
			overrideMove = false;
		}
		lastIsMatchingTarget = animator.isMatchingTarget;
	}
	
	public bool disableMove = false;

	void LateUpdate() {
		animator.speed = animatorSpeed;

		if(!disableMove){
			plTrans.position += worldMove;
		}

		// realSpeed is the forward part of body velocity in local space. Its smoothed copy moves
		// at up to 10 units/s per second times animatorSpeed, and the NaN checks restore both
		// smoothed values.
		Vector3 deltaMove = plTrans.InverseTransformDirection(massDirection);

		realSpeed = deltaMove.z;
		realSpeedSmoothed = Mathf.MoveTowards(realSpeedSmoothed, realSpeed, 10 * Time.deltaTime * animatorSpeed);
		if (float.IsNaN(realSpeedSmoothed)) { 
			realSpeedSmoothed = realSpeed;
		}
		if (float.IsNaN(massDirectionSmoothed.y)) {
			massDirectionSmoothed = massDirection;
		}

		if (syncSpeed) {
			mp.SetFloat(mp.realSpeed, realSpeedSmoothed);
		}
		mp.SetFloat(mp.speed, speed);
		// Falling time is sent scaled by 10, and real speed is sent only while syncSpeed is on.
		mp.SetFloat(mp.fallingTime, fallingTimeSmoothed * 10.0f);
		mp.SetBool(mp.fall, inFallSmoothed);

		lastTransformPosition = plTrans.position;

		if (alignData != null && !alignData.invoked)
			alignData.match();

		// Outside transitions in WalkRun, gravity is forced on and running stops when
		// terrain.distance is under 0.35 at a speed above 1; with correction off, a turn is
		// attempted.
		if (!animator.IsInTransition(0) && inWalkRun) {
			gravity = true;
			if (terrain.distance < 0.35 && speed > 1.0f) {
				isRunning = false;
			}
			if(!correctAngle)
				turn();
		}
	}

	public bool isInWalkRun() { return inWalkRun; }
	private void turnCheck() {
		if (gesture == null) {
			gesture = GameObject.FindObjectOfType<GesturatorRoot>();
		}
		// Copies reference's rotation to the transform and zeroes reference locally, then
		// setAngle(1) starts the heading blend.
		plTrans.rotation = reference.rotation;
		reference.localRotation = Quaternion.identity;
		setAngle(1);
	}
	
	private int lastTurnBy = 0;

	/// <summary>
	/// For gesture 0, running and boost stop and GestureUsed is raised. Gestures 7 and 72 are
	/// ignored when lastGestureDirection is 3 while facing Right, or 7 while facing Left; that
	/// early return skips the timer below. Gesture 72 sets running, gesture 3 boosts or starts
	/// running, and gestures 1 and 2 try a jump. Any gesture not consumed goes to the animator via
	/// setGesture.
	/// </summary>
	public void applyGesture() {
		int previousGesture = gesture.gestureInt;
		jumpResolver.resetWaiting();
		if (gesture.gestureInt == 0) {
			isRunning = false;
			speedBoost = false;
			LevelOperations.Instance.call<GestureUsed>(BelderaEvent<GestureUsed>.Default, this.gameObject);
		}

		if (gesture.gestureInt == 7 || gesture.gestureInt == 72) {
			if ((gesture.lastGestureDirection == 3 && direction == Direction.Right)||( gesture.lastGestureDirection == 7 && direction == Direction.Left)) {
				return;
			}
		}

		if (gesture.gestureInt == 72) {
			isRunning = true;
		}
		if (gesture.gestureInt == 3 && isRunning && !speedBoost && terrain.distance > 5.0f) {
			speedBoost = true;
			resetGesture(true);
			
		} else if (gesture.gestureInt == 3 && !isRunning) {
			isRunning = true;
			resetGesture(true);
		} else if (gesture.gestureInt == 1 || gesture.gestureInt == 2) {
			if(jumpResolver.resolveJump(false)){
				resetGesture(false);
			}else{
				setGesture(previousGesture);
			}
		} else {
			setGesture(previousGesture);
		}

		gesture.isnew = false;
		// Restarts the 1.8 s timer; the parameterless resetGesture calls resetGesture(false),
		// which raises GestureCanceled.
		CancelInvoke("resetGesture");
		Invoke("resetGesture", 1.8f);
		newgesture = true;
	}

	private int lastSendedGesture = 0;
	/// <summary>
	/// Tricks are written to purchase[1..n], so mp.purchase needs more entries than the trick
	/// array. The value is then remembered for the GestureUsed check in OnAnimatorIK.
	/// </summary>
	private void setGesture(int newgesture){
		if(GestureTrickMapper.trickAllow.ContainsKey(newgesture)){
			int[] tricks = GestureTrickMapper.trickAllow[newgesture];
			for(int i = 1; i <= tricks.Length; i++){
				animator.SetInteger(mp.purchase[i], tricks[i-1]);
			}
		}
		lastSendedGesture = newgesture;
		mp.SetInteger(mp.gesture, newgesture);
		mp.SetTrigger(mp.newgesture);
	}

	private void resetGesture() {
		resetGesture(false);
	}

	public void resetFallingTime() {
		inFall = false;
		fallingTime = 0.0f;
		fallingTimeSmoothed = 0.0f;
		inFallSmoothed = false;
	}

	/// <summary>
	/// Clears the gesture parameter and trigger, then raises GestureUsed or GestureCanceled
	/// depending on callUsed.
	/// </summary>
	private void resetGesture(bool callUsed){
		mp.SetInteger(mp.gesture, -1);
		mp.ResetTrigger(mp.newgesture);
		if (callUsed) {
			LevelOperations.Instance.call<GestureUsed>(BelderaEvent<GestureUsed>.Default, this.gameObject);
		} else {
			LevelOperations.Instance.call<GestureCanceled>(BelderaEvent<GestureCanceled>.Default, gameObject);
		}
		newgesture = false;
	}

	/// <summary>
	/// Status convention for these setters: 1 turns the flag on and any other value turns it off.
	/// </summary>
	public virtual void setGravity(int status) {
		gravity = (status == 1);
	}
	public virtual void setKinetic(int status) {
		kineticSpeed = (status == 1);
	}
	/// <summary>
	/// A status of 1 forces kinetic on and locks it, -1 forces it off and locks it, and 0 keeps the
	/// current value but unlocks it.
	/// </summary>
	public virtual void setForceKinetic(int status) {
		kineticSpeed = (status == 0 ? kineticSpeed : status == 1);
		forceKinetic = (status == -1 || status == 1);
	}
	public virtual void setHands(int status) {
		snapHands = (status == 1);
		controller.alignHand = (status == 1);
	}
	public virtual void setFoots(int status) {
		snapFoots = (status == 1);
		controller.alignFoot = (status == 1);
	}

	public void turn() {
		turn(true);
	}
	/// <summary>
	/// Acts at most once per 0.5 s and only while correction is off. It flips direction, copies
	/// reference's rotation, and can re-enable correction with a blend.
	/// </summary>
	public void turn(bool enableAngleCorrect) {
		if (Time.timeSinceLevelLoad > lastturn + 0.5f && !correctAngle) {
			direction = (realDirection == Direction.Left ? Direction.Right : Direction.Left);
			lastturn = Time.timeSinceLevelLoad;
			Level.Instance.gesturator.updatePlayerPosition();
			plTrans.rotation = reference.rotation;
			reference.localRotation = Quaternion.identity;
			if (enableAngleCorrect) {
				setAngle(1);
			}

		}
	}


	private void alignBy(Vector3 ikPosition, AvatarTarget target, float startTime, Animator animator) {
		Debug.LogWarningFormat("ALIGN: AlignBy is deprecated, use align");
	}
	
	public virtual float getPivotGround() {
		return controller.root.vTerrainDistance;
	}

	public virtual void alignByHands(float time) {
		Debug.LogWarningFormat("ALIGN: AlignByHands is deprecated. Use <b>Match()</b> from Matcher instead.");
	}

	public virtual void alignByFoots(float time) {
		Debug.LogWarningFormat("ALIGN: AlignByHands is deprecated. Use <b>Match()</b> from Matcher instead.");
	}

	/// <summary>
	/// Turning sync on pushes the current smoothed speed at once instead of waiting for LateUpdate.
	/// </summary>
	public virtual void setSyncSpeed(int status) {
		if (!syncSpeed && status == 1)
			mp.SetFloat(mp.realSpeed, realSpeedSmoothed);
		syncSpeed = status == 1;
	}

	public virtual void setRealSpeed(float speed) {
		realSpeed = speed;
		realSpeedSmoothed = speed;
	}

	/// <summary>
	/// The running preset: feet snap, gravity on, kinetic unlocked and off, speed synced. It is
	/// skipped during transitions or when the debug flag is set.
	/// </summary>
	public virtual void setRunTriggers() {
		if (!debugDisableRunTriggers && !animator.IsInTransition(0)) {
			setHands(0);
			setFoots(1);
			setGravity(1);
			setKinetic(0);
			setForceKinetic(0);
			setSyncSpeed(1);
		}
	}

	/// <summary>
	/// The blend starts only on an off-to-on change, so repeated calls with 1 do not restart it.
	/// </summary>
	public virtual void setAngle(int status) {
		if (status == 1 && !correctAngle)
			correctAngleBlend = 1.0f;
		correctAngle = status == 1;
	}

	/// <summary>
	/// 0 stops running, 1 drops the boost and any other value boosts; none of them starts running.
	/// </summary>
	public virtual void setSpeed(int speedStatus) {
		if (speedStatus == 0) {
			isRunning = false;
		} else if (speedStatus == 1) {
			speedBoost = false;
		} else {
			speedBoost = true;
		}
	}

	/// <summary>
	/// Sets speed instantly to 0, maxSpeed or maxBoostSpeed. The smoothed real speed follows only
	/// while syncSpeed is off.
	/// </summary>
	public virtual void setForceSpeed(int speedStatus) {
		if (speedStatus == 0) {
			isRunning = false;
			speed = 0.0f;
		} else if (speedStatus == 1) {
			speedBoost = false;
			speed = maxSpeed;
		} else {
			speedBoost = true;
			speed = maxBoostSpeed;
		}
		realSpeed = speed;
		if (!syncSpeed)
			realSpeedSmoothed = realSpeed;
	}
}
