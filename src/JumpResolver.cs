/*
 * Plans and fires hole-crossing jumps for a runner whose position is tracked as an angle over
 * wrapping terrain steps, and separately measures time spent over holes for a score bonus.
 * resolveJump scans the predicted heights ahead for a hole and registers a Jump, whose constructor
 * stores itself in the jump field. It also enables the component, so Update fires the animator
 * trigger once the runner's angle reaches the take-off window. If the runner is not in walk/run,
 * the request is parked as waitingForResolve and retried from Update or from the walk/run
 * transition event. trackJump, driven by position and terrain events, accumulates hole depth into
 * JumpInfo records that autoBonus pays out.
 */
using UnityEngine;
using Advanced = AdvancedInspector;

public class JumpResolver : MonoBehaviour {

	private PredictionCircleTerrainScanner terrain;

	private MotionControl mc;

	[SerializeField]
	public Jump jump;

	[SerializeField]
	public JumpInfo info;

	/// <summary>
	/// The finished airtime record with the largest size not yet paid out; pickJumpBonus returns
	/// its size and replaces it with an empty record.
	/// </summary>
	private JumpInfo jumpToPick;

	[Advanced.Group("Nastaveni")]
	public int LimitForJumpBonus;

	/// <summary>
	/// Seconds after a Jump's regTime before Update drops it unfired, e.g. with 2, a jump
	/// registered at 10 s is discarded in the first Update after 12 s.
	/// </summary>
	[Advanced.Group("Nastaveni", 1.0f, 1.0f, 0.0f, 0.3f)]
	public float TimeLimit = 2.0f;

	[Advanced.Group("Nastaveni")]
	public string jumpStateName = "universal jump";

	[Advanced.Group("Nastaveni")]
	public string jumpText = "Jump bonus";

	/// <summary>
	/// Take-off window half-width in steps; Update turns it into an angle with lengthToAngle, and
	/// resolveJump uses it to shift the start and end angles.
	/// </summary>
	[Advanced.Group("Nastaveni")]
	public float startPointForMatch = 0.3f;

	[Advanced.Group("Nastaveni")]
	public float endPointForMatch = 0.1f;


	/// <summary>
	/// Seconds between entering the jump animator state and handing nextAlign to MotionControl.
	/// </summary>
	[Advanced.Group("Nastaveni")]
	public float timeDelay = 0.2f;


	[Advanced.Group("Nastaveni")]
	public float normalisedTargetEnd = 0.9f;

	[Advanced.Group("Nastaveni")]
	public AvatarTarget matchTarget = AvatarTarget.LeftFoot;

	/// <summary>
	/// Alignment prepared when a jump fires, kept until sendAlign sees the jump state and cleared
	/// on any other state.
	/// </summary>
	Alignator nextAlign = null;

	TrickManager bonusReceiver;

	/// <summary>
	/// Each value is written as an integer to the animator's jumpState parameter, so the numbers
	/// must match the animator's conditions.
	/// </summary>
	public enum JumpType {
		waitingForResolve =-1,
		noJump = 0,
		waiting = 1,
		inJump = 2,
		disabled = 3,
		climb = 4
	}

	/// <summary>
	/// Every constructor ends in the (resolver, type) one, which stores the new object in the
	/// resolver's jump field, so a bare "new Jump(this, ...)" replaces the current jump.
	/// </summary>
	[System.Serializable]
	public class Jump {
		[SerializeField]
		JumpType _jumpType;
		public int length = 0;
		[HideInInspector]
		public JumpResolver context;
		public float regTime;
		public int destinationHeight;
		public bool fired = false;
		public float startAngle;
		public float startAngleMax;
		public float endAngle;
		public Jump(JumpResolver resolver, int length, int destinationHeight) : this(resolver, JumpType.waiting){
			PridaVia.CLogger.LogFormat<JumpResolver>("JUMP: adding waiting jump {0}", length);
			this.length = length;
			this.destinationHeight = destinationHeight;
			context.enabled = true;
		}
		public Jump(JumpResolver resolver, int length, int destinationHeight, float startAngle, float endAngle) : this(resolver, length, destinationHeight) {
			this.startAngle = CollisionResolver.normalizeAngle(startAngle);
			// startAngleMax lies startPointForMatch steps further along the runner's direction;
			// Update fires only while the runner is within the window of both angles.
			this.startAngleMax = CollisionResolver.normalizeAngle(startAngle + (context.startPointForMatch * (int)context.mc.direction * CollisionResolver.lengthToAngle));
			this.endAngle = CollisionResolver.normalizeAngle(endAngle);
		}
		public Jump(JumpResolver resolver) : this(resolver, JumpType.noJump){}

		public Jump(JumpResolver resolver, JumpType type) {
			context = resolver;
			
			jumpType = type;
			regTime = Time.timeSinceLevelLoad;
			context.jump = this;
			length = 0;
		}

		public JumpType jumpType {
			get {
				return _jumpType;
			}
			// Every assignment writes the animator, so context.mc must already be set; Start
			// fetches mc before building the first Jump.
			set {
				_jumpType = value;
				context.mc.mp.SetInteger(context.mc.mp.jumpState, (int)jumpType);
			}
		}
	}

	public enum state {
		end,
		begin,
		jumping
	}

	/// <summary>
	/// One airtime measurement: size sums the lowest height of each hole step crossed, and length
	/// counts those steps.
	/// </summary>
	[System.Serializable]
	public class JumpInfo {

		public int size;

		public int length;

		public state state;

		public float startTime;

		public float endTime;

		[HideInInspector]
		public int lastPlayerPos;

		[HideInInspector]
		public int maxLocalHeight;

		public JumpInfo() {
			startTime = 0;
		}

		public JumpInfo(float startTime) {
			this.startTime = startTime;
		}
	}

	public float reenableAfter = 0.3f;

	void Start () {
		terrain = GetComponent<PredictionCircleTerrainScanner>();
		mc = GetComponent<MotionControl>();
		bonusReceiver = GetComponent<TrickManager>();
		jump = new Jump(this);
		info = new JumpInfo(Time.timeSinceLevelLoad);
		jumpToPick = info;

		// Position and terrain changes both re-sample the height under the runner for the airtime
		// tracker.
		LevelOperations.Instance.subscribe<PlayerPosChanged>(trackJump);

		LevelOperations.Instance.subscribe<TerrainChanged>(trackJump);

		LevelOperations.Instance.subscribe<PlayerStartTransition>(checkIfToWalkRun);

		LevelOperations.Instance.subscribe<PlayerStateChange>(sendAlign);
		
	}

	public void checkIfToWalkRun(PlayerStartTransition data) {
		if(MotionControl.walkRunState == data.hash) {
			resolve();
		}
	}
	public void sendAlign(PlayerStateChange state) {
		if(state.hash != Animator.StringToHash(jumpStateName)) {
			nextAlign = null;
			return;
		}
		
		// The queued alignment is scheduled only while the fired jump is still disabled or inJump;
		// resetJump sets noJump 0.3 s after firing.
		if(nextAlign != null && jump != null) {
			if(jump.jumpType == JumpType.inJump || jump.jumpType == JumpType.disabled) {
				Invoke("sendDelayled", timeDelay);
			}
		}
		
				
	}

	public void sendDelayled() {
		if(nextAlign != null) {
			mc.alignData = nextAlign;
			nextAlign = null;
		}
	}


	/// <summary>
	/// Clears the trigger so it cannot fire again, returns the jump to noJump and stops Update.
	/// </summary>
	private void resetJump() {
		mc.mp.ResetTrigger(mc.mp.jump);
		if(jump != null)
			jump.jumpType = JumpType.noJump;
		enabled = false;
	}

	private void ReenableJump() {
		mc.mp.SetInteger(mc.mp.jumpState, (int)JumpType.inJump);
	}

	void Update () {
		if(jump == null) {
			enabled = false;
			return;
		}

		// A parked request is retried once walk/run is reached, but only if the gesture flag is
		// still set; there is no return, so the checks below also run this frame.
		if(jump.jumpType == JumpType.waitingForResolve && mc.isInWalkRun()) {
			if(!mc.mp.GetBool(mc.mp.newgesture)) {
				jump.jumpType = JumpType.noJump;
				PridaVia.CLogger.LogFormat<JumpResolver>("JUMP: waiting for resolve canceled, gesture was already used.");
				enabled = false;
			} else {
				if(!resolveJump(false) || jump.jumpType == JumpType.noJump) {
					enabled = false;
				}
			}
		}
		if(jump.regTime < Time.timeSinceLevelLoad - TimeLimit) {
			PridaVia.CLogger.LogFormat<JumpResolver>("JUMP: canceled by time limit");
			jump = null;
			this.enabled = false;
			return;
		}

		float currAngle = mc.positionAngle;
		float offset = Mathf.Abs(startPointForMatch) * CollisionResolver.lengthToAngle;
		// Firing needs a waiting jump and the runner inside both windows, i.e. their overlap.
		if(Mathf.Abs(Mathf.DeltaAngle(currAngle, jump.startAngle)) < offset && Mathf.Abs(Mathf.DeltaAngle(currAngle,jump.startAngleMax)) < offset && jump.jumpType == JumpType.waiting) {
			// Long holes are shortened: at speed 9 with length 6 the jump becomes 4 steps, landing
			// on the predicted height of step 4, and endAngle 0 turns off alignment.
			int middleHeight = mc.speed < 10f ? 4 : 7;
			if(jump.length > middleHeight) {
				jump.destinationHeight = mc.terrain.localPredictedTerrain[middleHeight];
				jump.length = middleHeight;
				jump.endAngle = 0f;
			}
			
			mc.gesture.processUsed();
			mc.mp.SetFloat(mc.mp.jumpLength, jump.length);
			mc.mp.SetInteger(mc.mp.jumpDestination, jump.destinationHeight);
			mc.mp.SetTrigger(mc.mp.jump);
			jump.jumpType = JumpType.disabled;
			Invoker.InvokeDelayed(ReenableJump, reenableAfter, TimeType.GameTime);
			// An alignment target is made only for jumps of at most 4 steps whose landing height
			// equals the runner's rounded current height.
			if(jump.endAngle != 0f && jump.length <= 4) {
				int height = mc.col.getTerrain(CollisionResolver.getStep(jump.endAngle));
				if(height == Mathf.RoundToInt(mc.plTrans.position.y)) {
					Vector3 toAnim = CollisionResolver.toWorldPos(jump.endAngle, height);
					nextAlign = new Alignator(toAnim, matchTarget, normalisedTargetEnd, mc, Vector3.one, true, true, false);
				} else {
					nextAlign = null;
				}
				
			} else {
				nextAlign = null;
			}
			PridaVia.CLogger.LogFormat<JumpResolver>("JUMP: fired");
			jump.fired = true;
			Invoke("resetJump", 0.3f);
		}
	}
	
	public void resetWaiting(){
		if(enabled)
			jump = new Jump(this);
		enabled = false;
	}

	public void resolve() {
		if(jump != null && jump.jumpType == JumpType.waitingForResolve) {
			if(!mc.mp.GetBool(mc.mp.newgesture)) {
				jump.jumpType = JumpType.noJump;
				PridaVia.CLogger.LogFormat<JumpResolver>("JUMP: waiting for resolve canceled, gesture was already used.");
			} else {
				resolveJump(true);
			}
		}
	}

	/// <summary>
	/// Returns true when a jump was triggered or registered, and false when parked or when no
	/// usable hole was found.
	/// </summary>
	public bool resolveJump(bool forceResolve = false) {
		

		if(!mc.isInWalkRun() && !forceResolve) {
			new Jump(this, JumpType.waitingForResolve);
			PridaVia.CLogger.LogFormat<JumpResolver>("JUMP: waiting for walkrun to resolve jump");
			enabled = true;
			return false;
		}


		// Far from an edge, a one-step jump fires at once; jump becomes noJump while the animator
		// state is set to disabled directly.
		if(terrain.distanceEdge > 8) {
			mc.mp.SetFloat(mc.mp.jumpLength, 1);
			mc.mp.SetTrigger(mc.mp.jump);
			PridaVia.CLogger.LogFormat<JumpResolver>("JUMP: imediate jump 1");
			jump = new Jump(this);
			mc.mp.SetInteger(mc.mp.jumpState, (int)JumpType.disabled);
			Invoker.InvokeDelayed(ReenableJump, reenableAfter, TimeType.GameTime);
			return true;
		}
		PridaVia.CLogger.LogFormat<JumpResolver>("Resolving on this local terrain: {0}", Beldera.ArrayUtils.Join(", ", terrain.localPredictedTerrain));
		int leng = 0;
		int holeend = 0;
		int endHeight = 0;
		int holeStart = -1;
		// Negative heights are hole steps, and a positive height before any hole aborts. Example:
		// heights 0, -1, -1, 0, 0 give holeStart 1, leng 2, endHeight 0.
		for(int i=0;i<Level.Instance.circleSteps;i++) {
			if(terrain.localPredictedTerrain[i] > 0 && holeStart == -1) {
				return false;
			}
			if(terrain.localPredictedTerrain[i] < 0) {
				if(holeend == i-1 || leng == 0) {
					leng++;
					holeend = i;
					if(holeStart == -1) {
						holeStart = i;
					}
					continue;
				}
			}
			
			if(leng > 1) {
					holeend = i;
					endHeight = terrain.localPredictedTerrain[i];

					// Two hole steps followed by 0 and then 1 count as a three-step hole landing
					// at height 1.
					if(leng == 2 && endHeight == 0 && terrain.localPredictedTerrain[CollisionResolver.normalizeStep(i+1)] == 1) {
						PridaVia.CLogger.LogFormat<JumpResolver>("JUMP: Long hole");
						holeend++;
						leng++;
						endHeight = terrain.localPredictedTerrain[CollisionResolver.normalizeStep(i+1)];
					}
					break;
				
			} else {
				// A one-step hole followed by 0 and then 1 (e.g. -1, 0, 1) becomes a two-step jump
				// to height 1; on other level ground it is forgotten and scanning continues, while
				// a raised step aborts.
				if(leng == 1) {
					if(terrain.localPredictedTerrain[i] != 0) {
						return false;
					}
					int next = terrain.localPredictedTerrain[CollisionResolver.normalizeStep(i+1)];
					if(next == 1 && terrain.localPredictedTerrain[i] == 0) {
						holeend+=2;
						leng = 2;
						endHeight = 1;
						break;
					} else {
						holeStart = -1;
						leng = 0;
						holeend = 0;
					}
				}
			}
			

		}
		
		if(leng > 1)
		{
			// With the defaults 0.3 and 0.1, startAngle is offset 0.2 step by direction from the
			// hole's first step, and a 2-step hole puts endAngle 1.8 steps from it with the
			// opposite sign.
			float startAngle = CollisionResolver.getPositionAngle(holeStart * (int)mc.direction + terrain.playerPos) + (0.5f - startPointForMatch) * CollisionResolver.lengthToAngle * (int)mc.direction;
			float endAngle = startAngle - ((leng + endPointForMatch - startPointForMatch) * CollisionResolver.lengthToAngle * (int)mc.direction);

			PridaVia.CLogger.LogFormat<JumpResolver>("endheight is {0}, holeend {1}", endHeight, holeend);
			
			new Jump(this, leng, endHeight, startAngle, endAngle);
			
			// Runs the firing check at once, so a runner already inside the window jumps this
			// frame.
			Update();
			
			if(gameObject == Level.Instance.player && leng < 5 && endHeight < 2) {
				modifyResolvePoint = true;
				Level.Instance.gesturator.checkPositions[1].step = CollisionResolver.getStep(endAngle);
			}
			else {
				modifyResolvePoint = false;
			}

			// A stopped runner at an edge gets speed 2. Holes over 2 steps with more than 3 units
			// of run-up turn the boost on, holes under 3 steps turn it off, and other cases leave
			// it unchanged.
			if(mc.speed == 0 && mc.terrain.distanceEdge < 1f) {
				mc.speed = 2f;
			}
			if(leng > 2 && terrain.distanceEdge > 3f) {
				mc.speedBoost = true;
			}
			if(leng < 3) {
				mc.speedBoost = false;
			}

			return true;
		}
		return false;
	}
	

	public bool modifyResolvePoint = false;

	/// <summary>
	/// Starts a record when the step under the runner is below 0, and closes it at the first
	/// non-negative step.
	/// </summary>
	public void trackJump() {
		if(info.state == state.end) {
			if(terrain.localPredictedTerrain[0] >= 0) {
				return;
			}
			info = new JumpInfo(Time.timeSinceLevelLoad);
			info.state = state.begin;
			info.lastPlayerPos = terrain.playerPos;
			info.maxLocalHeight = terrain.localPredictedTerrain[0];
		} else if(info.state == state.jumping || info.state == state.begin) {
			info.state = state.jumping;
			if(info.lastPlayerPos == terrain.playerPos) {
				// Within one step the deepest sample is kept, so repeated events on the same step
				// add only once.
				info.maxLocalHeight = Mathf.Min(info.maxLocalHeight, terrain.localPredictedTerrain[0]);
			} else {
				// size grows by the lowest height seen on the step just left, e.g. heights -2 then
				// -1 give 3.
				info.size -= info.maxLocalHeight;
				info.length += 1;
				info.maxLocalHeight = terrain.localPredictedTerrain[0];
				info.lastPlayerPos = terrain.playerPos;
			}
			if(terrain.localPredictedTerrain[0] >= 0) {
				info.state = state.end;
				if(info.size > jumpToPick.size) {
					jumpToPick = info;
				}
				info.endTime = Time.timeSinceLevelLoad;
				Invoke("autoBonus", 1f);
			}
			
		}
	}

	public int pickJumpBonus() {
		int tmp = jumpToPick.size;
		jumpToPick = new JumpInfo(Time.timeSinceLevelLoad);
		return tmp;
	}

	/// <summary>
	/// Example: a size of 3 scores 30; sizes up to 2 score nothing, but the record is still
	/// consumed.
	/// </summary>
	public void autoBonus() {
		int picked = pickJumpBonus();
		if(picked > 2)
			bonusReceiver.addScore(jumpText, picked*10, 0);
	}

	/// <summary>
	/// A zero angle suppresses its lines, matching the endAngle reset made when Update truncates a
	/// jump.
	/// </summary>
	public void OnDrawGizmos() {
		if(jump != null && mc != null && mc.col != null){
			Vector3 jumpPos = CollisionResolver.toWorldPos(jump.startAngle, mc.col.getTerrain(CollisionResolver.getStep(jump.startAngle)));
			Vector3 jumpTarge = CollisionResolver.toWorldPos(jump.endAngle, mc.col.getTerrain(CollisionResolver.getStep(jump.endAngle)));
			Vector3 match = CollisionResolver.toWorldPos(jump.startAngleMax, mc.col.getTerrain(CollisionResolver.getStep(jump.startAngle)));

			Gizmos.color = Color.red;
			if(jump.endAngle != 0) {
				Gizmos.DrawLine(match, jumpTarge );
			}
			if(jump.startAngle != 0) {
				Gizmos.DrawLine(jumpPos, match + Vector3.up );
				Gizmos.DrawLine(match, match + Vector3.up );
			}
		}	
	}
}
