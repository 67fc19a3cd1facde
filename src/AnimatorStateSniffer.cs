using System.Collections.Generic;
using Beldera.JSONBase;
using UnityEngine;

/// <summary>
/// Knows the runner's animator states by name: those of the animation-state database, then the
/// trick states not listed there; hash2name turns a state hash back into its name.
/// </summary>
public class AnimatorStateSniffer : Singleton<AnimatorStateSniffer, DestroyOnLoad>
{
	List<string> _stateNames;
	Dictionary<int, string> _hash2name;

	public List<string> stateNames {
		get {
			sniff();
			return _stateNames;
		}
	}

	public Dictionary<int, string> hash2name {
		get {
			sniff();
			return _hash2name;
		}
	}

	void sniff()
	{
		if (_stateNames != null) {
			return;
		}
		_stateNames = new List<string>();
		_hash2name = new Dictionary<int, string>();
		foreach (var state in JSONBaseManager.getDatabase<MotionModeManager.AnimationState>().data.Values) {
			add(state.name);
		}
		foreach (var trick in JSONBaseManager.getDatabase<TrickInfo>().data.Values) {
			add(trick.stateName);
		}
	}

	void add(string stateName)
	{
		if (string.IsNullOrEmpty(stateName) || _hash2name.ContainsKey(Animator.StringToHash(stateName))) {
			return;
		}
		_stateNames.Add(stateName);
		_hash2name.Add(Animator.StringToHash(stateName), stateName);
	}
}
