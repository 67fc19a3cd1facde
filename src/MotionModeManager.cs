/*
 * Reacts to Animator base-layer state changes by applying per-state motion settings from a
 * JSON-backed database to the sibling MotionControl. Update compares the current and next state
 * hashes with last frame's. A new transition target calls transitionStart, which applies that
 * target's immediate settings. Entering a state calls stateChange, which applies both its
 * after-transition and immediate settings. Both go through setForState, which finds the state via
 * the static hashToId map, built once in OnEnable and shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AdvancedInspector;
using PridaVia;
using Beldera.JSONBase;

[HideInInspector]
public class MotionModeManager : MonoBehaviour
{
	[Serializable]
	public class AnimationState : Storable
	{
		[Restrict("states", RestrictDisplay.Toolbox)]
		public string name;
		private int _hash;
		public BehaviourMode gravity, feet, hands, syncRealSpeed, disableKinetic, forceKinetic, runTriggers;

		public IList states()
		{
			return AnimatorStateSniffer.Instance.stateNames;
		}

		/// <summary>
		/// Computed from name on first read and cached, so a later change to name is not reflected;
		/// a name that hashes to 0 is rehashed on every read.
		/// </summary>
		public int hash
		{
			get
			{
				if (_hash == 0)
				{
					_hash = Animator.StringToHash(name);
				}
				return _hash;
			}
		}

		public override string ToString()
		{
			return name;
		}
	}
	/// <summary>
	/// Inherit never equals a mode passed to setForState, so a field left at Inherit leaves that
	/// setting untouched.
	/// </summary>
	public enum BehaviourMode { Inherit, OnAfterTransition, OffAfterTransition, OnImmediately, OffImmediately }
	[HideInInspector]
	public static Database<AnimationState> states;
	public static Dictionary<int,int> hashToId;

	MotionControl mc;
	Animator animator;
	int lastStateHash, lastTransitionState;
	int[] stateHashes;
	string[] stateNames;

	void Start()
	{
		mc = GetComponent<MotionControl>();
		if (mc == null)
		{
			DestroyImmediate(this);
		}
		animator = GetComponent<Animator>();
	}

	void OnEnable()
	{
		hideFlags = HideFlags.HideInInspector;
		if (states == null)
		{
			states = JSONBaseManager.getDatabase<AnimationState>();
			hashToId = new Dictionary<int, int>();
			foreach(var kvp in states.data)
			{
				// Dictionary.Add throws if two database entries share a name hash.
				hashToId.Add(kvp.Value.hash, kvp.Key);
			}
		}
	}

	void Update()
	{
		int stateHash = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
		int transitionHash = 0;
		if (animator.IsInTransition(0))
		{
			transitionHash = animator.GetNextAnimatorStateInfo(0).shortNameHash;
		}
		// The second clause fires when a transition ends without changing the current state. The
		// first frame counts as a change because lastStateHash starts at 0.
		if (stateHash != lastStateHash || (stateHash == lastStateHash && transitionHash == 0 && lastTransitionState != 0))
		{
			stateChange(stateHash);
		}
		if (transitionHash != lastTransitionState && transitionHash != 0)
		{
			transitionStart(transitionHash);
		}
		lastTransitionState = transitionHash;
		lastStateHash = stateHash;
	}

	void stateChange(int stateHash)
	{
		setForState(stateHash, BehaviourMode.OnAfterTransition, BehaviourMode.OffAfterTransition, string.Empty);
		setForState(stateHash, BehaviourMode.OnImmediately, BehaviourMode.OffImmediately, string.Empty, true);
	}

	void transitionStart(int hash)
	{
		try
		{
			mc.mp.ResetTrigger(mc.mp.universal1);
			mc.mp.ResetTrigger(mc.mp.universal2);
			setForState(hash, BehaviourMode.OnImmediately, BehaviourMode.OffImmediately, string.Empty);
		}
		catch (Exception)
		{
			CLogger.LogFormat<MotionModeManager>("problem with transition {0}", hash);
			// Pauses play mode in the editor after logging the failing hash.
			Debug.Break();
		}
	}

	void setForState(int stateHash, BehaviourMode onMode, BehaviourMode offMode, string prefix, bool supressEvent = false)
	{
		// The after-transition pass raises PlayerStateChange and any other pass raises
		// PlayerStartTransition. stateChange's second, immediate pass suppresses its event and
		// log, so entering a state raises one event.
		if (!supressEvent)
		{
			if (onMode == BehaviourMode.OnAfterTransition)
			{
				LevelOperations.Instance.call<PlayerStateChange>(new PlayerStateChange(stateHash), gameObject);
			}
			else { LevelOperations.Instance.call<PlayerStartTransition>(new PlayerStartTransition(stateHash), gameObject); }
		}
		if (hashToId.ContainsKey(stateHash))
		{
			AnimationState current = states.data[hashToId[stateHash]];
			
			if (!supressEvent)
			{
				CLogger.LogFormat<MotionModeManager>("updating data of {0} in mode {1}", current.name, onMode);
			}
			// Fields matching onMode are switched on with 1 and those matching offMode are
			// switched off with 0.
			setIfMode(onMode, current, 1);
			setIfMode(offMode, current,  0);
			if (current.runTriggers == onMode)
			{
				mc.setRunTriggers();
			}
			if (current.disableKinetic == onMode)
			{
				mc.setForceKinetic(StepForceKinetic.mode.off);
			}
			if (current.forceKinetic == onMode)
			{
				mc.setForceKinetic(StepForceKinetic.mode.on);
			}
			// Checked last, so an off match on either kinetic field overrides an on match and sets
			// kinetic control back to controlled.
			if (current.forceKinetic == offMode || current.disableKinetic == offMode)
			{
				mc.setForceKinetic(StepForceKinetic.mode.controlled);
			}
			
		}
	}

	void setIfMode(BehaviourMode mode, AnimationState current, int status)
	{
		if (current.gravity == mode)
		{
			mc.setGravity(status);
		}
		if (current.feet == mode)
		{
			mc.setFoots(status);
		}
		if (current.hands == mode)
		{
			mc.setHands(status);
		}
		if (current.syncRealSpeed == mode)
		{
			mc.setSyncSpeed(status);
		}
	}

	void OnDrawGizmos()
	{
		hideFlags = HideFlags.HideInInspector;
	}
}
