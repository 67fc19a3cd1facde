/*
 * Blends the humanoid's hands and feet toward collision-corrected contact points through Unity's
 * animator IK. Start builds one IKSetup per limb and indexes the four in setup; Update refreshes
 * the shared static lerpK from ikLerpSpeed and frame time. OnAnimatorIK on the base layer then
 * processes each enabled limb, first zeroing the foot weights while running. Each IKSetup reads
 * its PointCollisionController point, eases a stored target position and weight, and writes them
 * to the Animator, with weights held at zero unless MotionControl.correctAngle is set.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using AdvancedInspector;
using Beldera;
#pragma warning disable CS0109

public class IKControl : MonoBehaviour
{
    public bool ikActive = false;
    private CollisionResolver col;
    private MotionControl mc;
    private PointCollisionController controler;
    /// <summary>
    /// Static, so it is shared by every instance; OnAnimatorIK copies _ikLerpSpeed into it, and the
    /// last instance to run decides it for all.
    /// </summary>
    public static float ikLerpSpeed = 1f;
    public float _ikLerpSpeed = 1f;
    /// <summary>
    /// Per-frame step for all limbs: speed 1 at 60 fps gives about 0.0167 units per frame for
    /// position, and a fifth of that for weight.
    /// </summary>
    public static float lerpK;

    public IKSetup leftFoot;
    public IKSetup leftHand;
    public IKSetup rightFoot;
    public IKSetup rightHand;

    [Serializable]
    public class IKSetup
    {
        public Transform controlPointOffset;
        public PointCollisionController.Point point;
        Transform boneTr;
        public Quaternion rotation;
        public float rotationWeight;
        public float positionWeight;
        /// <summary>
        /// Reading it advances lastPositionWeight toward positionWeight, so each read is a step;
        /// process reads it twice, stepping twice per frame.
        /// </summary>
        [Inspect]public float smoothedPositionWeight
        {
            get
            {
                lastPositionWeight = Mathf.MoveTowards(lastPositionWeight, positionWeight, 0.2f*lerpK);
                return lastPositionWeight;
            }
        }
        float lastPositionWeight;
        public CollisionResolver.mode lastMode = CollisionResolver.mode.all;
        public bool enable;
        AvatarIKGoal goal;
        HumanBodyBones bone;
        IKControl control;
        public Vector3 lastPosition;
        /// <summary>
        /// Frame of the last process call, compared against to detect a gap in updates.
        /// </summary>
        public int lastUpdate;

        public IKSetup(AvatarIKGoal goal, HumanBodyBones bone, IKControl control)
        {
            this.goal = goal;
            this.bone = bone;
            this.control = control;
            // The bone is looked up once, so control.anim must already be set, as Start does
            // before constructing these.
            boneTr = control.anim.GetBoneTransform(bone);
            point = null;
        }

        public void process()
        {
            // Skips a limb that has faded out and is not targeted: smoothed weight below 0.01 and
            // target below 0.1.
            if (lastPositionWeight < 0.01f && positionWeight < 0.1f)
            {
                return;
            }
            // After a gap the target snaps to the contact point: last processed at frame 100,
            // frame 103 snaps, while 102 does not.
            if(Time.frameCount - 2 > lastUpdate && point != null && point.point != null)
            {
                // The bone is moved by the correction amount: its position plus the corrected
                // point minus the original point.
                lastPosition = point.lastData.correctedPosition - point.point.position + boneTr.position;
            }
            lastUpdate = Time.frameCount;
            // A lost or uncorrected contact drops the point and target weight and eases the target
            // back to the bone by lerpK per frame.
            if (point == null || point.point == null || !point.lastData.corrected)
            {
                point = null;
                positionWeight = 0;
                lastPosition = Vector3.MoveTowards(lastPosition, boneTr.position, lerpK);
            }
            else
            {
                // With a valid contact the target moves up to 1 unit per frame toward it.
                lastPosition = Vector3.MoveTowards(lastPosition, point.lastData.correctedPosition - point.point.position + boneTr.position, 1f);
            }
            control.anim.SetIKPositionWeight(goal, control.mc.correctAngle ? smoothedPositionWeight : 0);
            control.anim.SetIKRotationWeight(goal, control.mc.correctAngle ? smoothedPositionWeight : 0);
            // The rotation goal is the bone's current rotation, so IK keeps the animated
            // orientation.
            control.anim.SetIKRotation(goal, boneTr.rotation);
            control.anim.SetIKPosition(goal, lastPosition);
        }

        /// <summary>
        /// Stops processing and clears only the position weight; the rotation weight keeps its last
        /// value.
        /// </summary>
        public void forceDisable()
        {
            enable = false;
            control.anim.SetIKPositionWeight(goal, 0);
        }
    }
    Animator anim;
    /// <summary>
    /// The same four IKSetup objects keyed by goal; here only the gizmo drawing walks it.
    /// </summary>
    public Dictionary<AvatarIKGoal, IKSetup> setup;

    void Start()
    {
        anim = GetComponent<Animator>();
        mc = GetComponent<MotionControl>();
        col = mc.col;
        controler = GetComponent<PointCollisionController>();
        leftFoot = new IKSetup(AvatarIKGoal.LeftFoot, HumanBodyBones.LeftFoot,this);
        leftHand = new IKSetup(AvatarIKGoal.LeftHand, HumanBodyBones.LeftHand, this);
        rightFoot = new IKSetup(AvatarIKGoal.RightFoot, HumanBodyBones.RightFoot, this);
        rightHand = new IKSetup(AvatarIKGoal.RightHand, HumanBodyBones.RightHand, this);
        setup = new Dictionary<AvatarIKGoal, IKSetup>();
        setup.Add(AvatarIKGoal.LeftFoot, leftFoot);
        setup.Add(AvatarIKGoal.LeftHand, leftHand);
        setup.Add(AvatarIKGoal.RightFoot, rightFoot);
        setup.Add(AvatarIKGoal.RightHand, rightHand);
    }

   
    void Update()
    {
        lerpK = ikLerpSpeed * Time.deltaTime;    
    }

    void OnAnimatorIK(int layerIndex)
    {
        // Only the base layer drives IK, so each limb is processed at most once per frame.
        if (layerIndex != 0)
            return;

        if (anim)
        {
            if (ikActive)
            {
                ikLerpSpeed = _ikLerpSpeed;
                // Feet let go when walking or running with realSpeed above 0.01 and speed above 1.
                if(mc.inWalkRun && mc.realSpeed > 0.01f && mc.speed > 1f)
                {
                    leftFoot.positionWeight = 0;
                    rightFoot.positionWeight = 0;
                }
                if (leftFoot.enable)
                    leftFoot.process();
                if (rightFoot.enable)
                    rightFoot.process();
                if (leftHand.enable)
                    leftHand.process();
                if (rightHand.enable)
                    rightHand.process();
            }
        }
    }

    void OnDrawGizmos()
    {
        // setup is null until Start has run.
        if(setup == null)
        {
            return;
        }
        foreach (KeyValuePair<AvatarIKGoal, IKSetup> pair in setup)
        {
            // Green where a contact point is held, red otherwise, drawn at the eased target.
            Gizmos.color = pair.Value.point != null ? Color.green : Color.red;
            Gizmos.DrawCube(pair.Value.lastPosition, new Vector3(0.1f, 0.1f, 0.1f));
        }
    }
}
