using UnityEngine;

/// <summary>
/// Brings one body part of the runner (the avatar target) to a target position within the
/// runner's current animator state, moving the whole runner a share of the remaining way each
/// frame so the part arrives at the given normalised time of the state. The weight mask keeps only
/// the axes to align. MotionControl calls match every frame until the alignment is invoked
/// (done).
/// </summary>
public class Alignator
{
	public Vector3 target;
	public AvatarTarget avatarTarget;
	/// <summary>
	/// With absoluteTime, the normalised time of the state at which the part reaches the target;
	/// otherwise how much normalised time the alignment takes from its first frame.
	/// </summary>
	public float time;
	public Vector3 weightMask;
	public bool absoluteTime;
	/// <summary>
	/// When the state ends before the alignment does, the runner is put at the target at once;
	/// otherwise it stays where it is.
	/// </summary>
	public bool completeMatch;
	/// <summary>
	/// The runner's collision points may stop the alignment's move.
	/// </summary>
	public bool checkCollision;
	public bool invoked;

	MotionControl mc;
	bool started;
	int stateHash;
	float endTime;
	float lastTime;

	public Alignator(Vector3 target, AvatarTarget avatarTarget, float time, MotionControl mc, Vector3 weightMask, bool absoluteTime, bool completeMatch, bool checkCollision)
	{
		this.target = target;
		this.avatarTarget = avatarTarget;
		this.time = time;
		this.mc = mc;
		this.weightMask = weightMask;
		this.absoluteTime = absoluteTime;
		this.completeMatch = completeMatch;
		this.checkCollision = checkCollision;
	}

	/// <summary>
	/// One frame of the alignment.
	/// </summary>
	public void match()
	{
		if (invoked) {
			return;
		}
		AnimatorStateInfo state = mc.animator.GetCurrentAnimatorStateInfo(0);
		if (!started) {
			started = true;
			stateHash = state.shortNameHash;
			lastTime = state.normalizedTime;
			endTime = absoluteTime ? time : lastTime + time;
		}

		float share;
		if (state.shortNameHash != stateHash) {
			// The state ended first.
			invoked = true;
			if (!completeMatch) {
				return;
			}
			share = 1f;
		} else if (state.normalizedTime >= endTime || endTime <= lastTime) {
			invoked = true;
			share = 1f;
		} else {
			share = (state.normalizedTime - lastTime) / (endTime - lastTime);
			lastTime = state.normalizedTime;
		}

		Vector3 offset = Vector3.Scale(target - partPosition(), weightMask) * share;
		if (checkCollision) {
			offset = mc.controller.calculateMove(offset, false);
		}
		mc.plTrans.position += offset;
	}

	Vector3 partPosition()
	{
		HumanBodyBones bone;
		switch (avatarTarget) {
			case AvatarTarget.Body:
				return mc.animator.bodyPosition;
			case AvatarTarget.LeftFoot:
				bone = HumanBodyBones.LeftFoot;
				break;
			case AvatarTarget.RightFoot:
				bone = HumanBodyBones.RightFoot;
				break;
			case AvatarTarget.LeftHand:
				bone = HumanBodyBones.LeftHand;
				break;
			case AvatarTarget.RightHand:
				bone = HumanBodyBones.RightHand;
				break;
			default:
				return mc.plTrans.position;
		}
		Transform part = mc.animator.GetBoneTransform(bone);
		return part != null ? part.position : mc.plTrans.position;
	}
}
