/*
 * Defines the Rule base and its concrete gesture rules; each rule's resolve tests one value read
 * through context.mc against a threshold set in the inspector. All threshold comparisons are
 * strict, so a value equal to the threshold fails both the Less and the More rule of a pair.
 * StepIs and StateIs test equality instead, with StateIs comparing Animator state hashes and
 * StateIsNot inverting that test. None of these rules read checkPosition. ToString gives each rule
 * a short readable form of its test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using AdvancedInspector;

namespace Gesturator
{
	/// <summary>
	/// Same comparison as DistanceMore, and ToString prints the same text, so the two look alike
	/// when listed.
	/// </summary>
	[Serializable]
	public class DistanceMoreThan : Rule
	{

		public float distanceMoreThan;

		public DistanceMoreThan()
		{

		}

		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			return context.mc.terrain.distance > distanceMoreThan;
		}

		public override string ToString()
		{
			return "distance > " + distanceMoreThan;
		}
	}

	/// <summary>
	/// The RealSpeed rules read realSpeedSmoothed, while SpeedLessThan and SpeedMoreThan read
	/// speed.
	/// </summary>
	[Serializable]
	public class RealSpeedLessThan : Rule
	{

		public float speedLessThan;

		public RealSpeedLessThan()
		{

		}

		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			return context.mc.realSpeedSmoothed < speedLessThan;
		}

		public override string ToString()
		{
			return "realSpeed < " + speedLessThan;
		}
	}

	[Serializable]
	public class RealSpeedMoreThan : Rule
	{

		public float speedMoreThan;

		public RealSpeedMoreThan()
		{

		}

		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			return context.mc.realSpeedSmoothed > speedMoreThan;
		}

		public override string ToString()
		{
			return "realSpeed > " + speedMoreThan;
		}
	}

	[AdvancedInspector.AdvancedInspector(true, true)]
	public abstract class Rule
	{
		/// <summary>
		/// NonSerialized, so it starts false after every load; ReadOnly only displays it in the
		/// inspector.
		/// </summary>
		[ReadOnly, NonSerialized]
		public bool lastResult = false;

		/// <summary>
		/// Set by TerrainCheck to the number of steps to where its terrain matched; not serialized,
		/// so it is 0 after load.
		/// </summary>
		[HideInInspector, NonSerialized]
		public int offsetToDestinationStep = 0;

		protected GestureCondition parent;

		public abstract bool resolve(GesturatorRoot context,
									 CheckPosition checkPosition);

		protected Rule()
		{
		}

		/// <summary>
		/// Returns "rule" unless overridden; the rules here override ToString instead.
		/// </summary>
		public virtual string text()
		{
			return "rule";
		}

		/// <summary>
		/// Stores the owning condition in parent without checks; no rule in this file reads it.
		/// </summary>
		public void setParet(GestureCondition parent)
		{
			this.parent = parent;
		}
	}

	[Serializable]
	public class StepIs : Rule
	{

		public int step;

		public StepIs()
		{

		}

		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			// Passes only on exact equality with stepCorrected.
			return context.mc.stepCorrected == step;
		}

		public override string ToString()
		{
			return "step = "+step;
		}
	}

	/// <summary>
	/// The DistanceEdge rules read terrain.distanceEdge, and the Distance rules read
	/// terrain.distance.
	/// </summary>
	[Serializable]
	public class DistanceEdgeLess : Rule
	{

		public float distanceEdge;

		public DistanceEdgeLess()
		{

		}

		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			return context.mc.terrain.distanceEdge < distanceEdge;
		}

		public override string ToString()
		{
			return "distanceEdge < " + distanceEdge;
		}
	}


	[Serializable]
	public class DistanceEdgeMore : Rule
	{

		public float distanceEdge;

		public DistanceEdgeMore()
		{

		}

		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			return context.mc.terrain.distanceEdge > distanceEdge;
		}

		public override string ToString()
		{
			return "distanceEdge > " + distanceEdge;
		}
	}

	[Serializable]
	public class DistanceMore : Rule
	{

		public float distance;

		public DistanceMore()
		{

		}

		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			return context.mc.terrain.distance > distance;
		}

		public override string ToString()
		{
			return "distance > " + distance;
		}
	}


	[Serializable]
	public class DistanceLess : Rule
	{

		public float distance;

		public DistanceLess()
		{

		}

		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			return context.mc.terrain.distance < distance;
		}

		public override string ToString()
		{
			return "distance < " + distance;
		}
	}


	[Serializable]
	public class GroundLess : Rule
	{

		public float ground;

		public GroundLess()
		{

		}

		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			return context.mc.distanceToGround < ground;
		}

		public override string ToString()
		{
			return "ground < " + ground;
		}
	}

	/// <summary>
	/// The StepPosition rules compare the float stepPosition, while StepIs matches the int
	/// stepCorrected.
	/// </summary>
	[Serializable]
	public class StepPositionLess : Rule
	{

		public float stepPosition;

		public StepPositionLess()
		{

		}

		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			return context.mc.stepPosition < stepPosition;
		}

		public override string ToString()
		{
			return "stepPosition < " + stepPosition;
		}
	}

	[Serializable]
	public class StepPositionMore : Rule
	{

		public float stepPosition;

		public StepPositionMore()
		{

		}

		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			return context.mc.stepPosition > stepPosition;
		}

		public override string ToString()
		{
			return "stepPosition > " + stepPosition;
		}
	}

	[Serializable]
	public class GroundMore : Rule
	{

		public float ground;

		public GroundMore()
		{

		}

		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			return context.mc.distanceToGround > ground;
		}

		public override string ToString()
		{
			return "ground > " + ground;
		}
	}

	[Serializable]
	public class SpeedLessThan : Rule
	{

		public float speedLessThan;

		public SpeedLessThan()
		{

		}

		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			return context.mc.speed < speedLessThan;
		}

		public override string ToString()
		{
			return "speed < " + speedLessThan;
		}
	}


	[Serializable]
	public class SpeedMoreThan : Rule
	{

		public float speedMoreThan;

		public SpeedMoreThan()
		{

		}

		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			return context.mc.speed > speedMoreThan;
		}

		public override string ToString()
		{
			return "speed > " + speedMoreThan;
		}
	}

	[Serializable]
	public class StateIs : Rule
	{

		/// <summary>
		/// Kept in step with the state name by the state setter; resolve uses only this hash.
		/// </summary>
		[ReadOnly]
		public int stateHash;

		string _state;


		/// <summary>
		/// The inspector limits choices to the names getStates returns.
		/// </summary>
		[Inspect, Restrict("getStates")]
		public string state
		{
			get
			{
				return _state;
			}
			set
			{
				_state = value;
				// Assigning the name recomputes the hash, so set state, not stateHash, to change
				// the target.
				this.stateHash = UnityEngine.Animator.StringToHash(value);
			}
		}

		public StateIs()
		{

		}


		public IList getStates()
		{
			// Option list for the Restrict attribute on state, read from the AnimatorStateSniffer
			// singleton.
			return Singleton<AnimatorStateSniffer, DestroyOnLoad>.Instance.stateNames;
		}

		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			return context.mc.actualState == this.stateHash;
		}

		public override string ToString()
		{
			return "stateHash = " + stateHash;
		}
	}

	public class StateIsNot : StateIs
	{
		public StateIsNot()
		{

		}

		/// <summary>
		/// Inherits the name and hash handling, and passes whenever the current state hash differs.
		/// </summary>
		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			return context.mc.actualState != stateHash;
		}

		public override string ToString()
		{
			return "stateHash != " + stateHash;
		}
	}
}
