/*
 * Component holding an override flag and a humanoid bone, with no behaviour.
 */
using UnityEngine;

public class OverrideMoveTest : MonoBehaviour {
    public bool overrideEnabled;
    public HumanBodyBones testBone;
}
