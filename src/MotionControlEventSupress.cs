/*
 * Turns MotionControl into a plain root-motion character: OnAnimatorMove adds the animator's
 * position and rotation deltas directly. It redeclares OnEnable, OnAnimatorIK, LateUpdate, turn
 * and turnCheck with empty bodies and makes most virtual setters no-ops, with getPivotGround
 * returning 0.
 */
using UnityEngine;
using AdvancedInspector;
using Gesturator;

public class MotionControlEventSupress : MotionControl
{
    Animator anim;

    private void Update() { }
	void Start () {
        anim = GetComponent<Animator>();
    }
    private void OnAnimatorIK(int layerIndex) { }

    /// <summary>
    /// anim is only fetched in Start, so this relies on Start having run first.
    /// </summary>
    public void OnAnimatorMove()
    {
		transform.position += anim.deltaPosition;
		transform.rotation *= anim.deltaRotation;
    }

    void LateUpdate () { }

    private void OnEnable() { }

    public override void setGravity(int status) { }
    public override void setKinetic(int status) { }
    public override void setForceKinetic(int status) { }
    public override void setHands(int status) { }
    public override void setFoots(int status) {  }
    private void turn() { }
    private void turnCheck() { }
    public override float getPivotGround()
    {
        return 0.0f;
    }
    public override void setSyncSpeed(int status) { }
    public override void setRunTriggers() { }
    public override void setAngle(int status) { }
    public override void setSpeed(int speedStatus) { }
    public override void setForceSpeed(int speedStatus) { }
}
