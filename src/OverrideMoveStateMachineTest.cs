/*
 * Stateless state-machine behaviour holding an override flag and a humanoid bone.
 */
using UnityEngine;

public class OverrideMoveStateMachineTest : StateMachineBehaviour {
    public bool overrideEnabled;
    public HumanBodyBones testBone;
}
