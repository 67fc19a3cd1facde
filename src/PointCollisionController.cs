using System;
using UnityEngine;

/// <summary>
/// Collision of the runner's body with the ring terrain, tested at a few points of the body (root,
/// hands, feet and others). Each frame calculateMove tests where every point would be after the
/// runner's move: a point sunk a little into a column top lifts the body onto it, a point that runs
/// into the side of a higher column stops the move along the ring. The result of each point is
/// kept in its lastData for the runner's ground distance and the limbs' IK.
/// </summary>
public class PointCollisionController : MonoBehaviour
{
	public enum IKGoal
	{
		None,
		LeftFoot,
		RightFoot,
		LeftHand,
		RightHand,
		Root
	}

	/// <summary>
	/// Turns the body-part names of the match definitions (LF, RF, LH, RH, ROOT) into IK goals and
	/// IK goals into the bones of the humanoid rig.
	/// </summary>
	public static class IKConverter
	{
		public static IKGoal stringToIKGoal(string name)
		{
			switch (name) {
				case "LF":
					return IKGoal.LeftFoot;
				case "RF":
					return IKGoal.RightFoot;
				case "LH":
					return IKGoal.LeftHand;
				case "RH":
					return IKGoal.RightHand;
				case "ROOT":
					return IKGoal.Root;
				default:
					return IKGoal.None;
			}
		}

		public static HumanBodyBones toBodyBone(IKGoal goal)
		{
			switch (goal) {
				case IKGoal.LeftFoot:
					return HumanBodyBones.LeftFoot;
				case IKGoal.RightFoot:
					return HumanBodyBones.RightFoot;
				case IKGoal.LeftHand:
					return HumanBodyBones.LeftHand;
				case IKGoal.RightHand:
					return HumanBodyBones.RightHand;
				default:
					return HumanBodyBones.Hips;
			}
		}
	}

	/// <summary>
	/// What the last test found for a point.
	/// </summary>
	public class CollisionData
	{
		/// <summary>
		/// vertical: the point stands on the top of its column; diagonal: it rests on the top corner
		/// of the neighbouring column; horizontal: it ran into a column's side; all: it touches
		/// nothing.
		/// </summary>
		public CollisionResolver.mode mode = CollisionResolver.mode.all;
		/// <summary>
		/// Where the point is after the collision pushed it out of the terrain.
		/// </summary>
		public Vector3 correctedPosition;
		/// <summary>
		/// True when the point had to be pushed out of the terrain.
		/// </summary>
		public bool corrected;
		public float posAngle;
	}

	[Serializable]
	public class Point
	{
		public Transform point;
		public bool root, hand, foot;
		public IKGoal ik;

		[NonSerialized]
		public Vector3 positionBeforeIk;
		/// <summary>
		/// Height of the point above the top under it; below zero inside the terrain.
		/// </summary>
		[NonSerialized]
		public float vTerrainDistance;
		/// <summary>
		/// The limb is to keep to the terrain (hands or feet aligning is on).
		/// </summary>
		[NonSerialized]
		public bool shoudStayOnThisPoint;
		/// <summary>
		/// The limb is to keep to the terrain and stands on it.
		/// </summary>
		[NonSerialized]
		public bool stayOnThisPoint;
		[NonSerialized]
		public CollisionData lastData = new CollisionData();
	}

	public Point[] parts = new Point[0];

	public bool alignHand;
	public bool alignFoot;

	/// <summary>
	/// How deep a root or foot may sink into a column top and still step onto it.
	/// </summary>
	public float maxStepUp = 0.3f;
	/// <summary>
	/// A point this close to a top touches it.
	/// </summary>
	public float contactDistance = 0.05f;
	/// <summary>
	/// A point this close to the side of a neighbouring column at its top height rests on its
	/// corner.
	/// </summary>
	public float cornerDistance = 0.2f;

	CollisionResolver col;
	IKControl ikControl;

	public Point root {
		get {
			for (int i = 0; i < parts.Length; i++) {
				if (parts[i].root) {
					return parts[i];
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Tests every point at its position after the move and returns the move corrected by the
	/// collisions: lifted onto a top the root or a foot sank into, and stopped along the ring when
	/// a point ran into a column's side. With ignoreCollision the points are still tested but the
	/// move is returned unchanged.
	/// </summary>
	public Vector3 calculateMove(Vector3 move, bool ignoreCollision)
	{
		if (col == null) {
			col = FindObjectOfType<CollisionResolver>();
		}
		float blockHeight = Level.Instance.blockHeight;
		float lift = 0f;
		bool blocked = false;

		for (int i = 0; i < parts.Length; i++) {
			Point p = parts[i];
			CollisionData data = p.lastData;
			Vector3 from = p.point.position;
			Vector3 to = from + move;

			data.posAngle = CollisionResolver.getPositionAngle(to);
			int step = CollisionResolver.getStep(data.posAngle);
			float top = col.getTerrain(step) * blockHeight;
			float distance = to.y - top;

			data.correctedPosition = to;
			data.corrected = false;
			data.mode = CollisionResolver.mode.all;

			if (distance < 0f) {
				int fromStep = CollisionResolver.getStep(CollisionResolver.getPositionAngle(from));
				if (-distance <= maxStepUp || fromStep == step) {
					// Sunk into the top (or already inside the column): out upwards.
					data.mode = CollisionResolver.mode.vertical;
					data.corrected = true;
					data.correctedPosition = new Vector3(to.x, top, to.z);
					if (-distance <= maxStepUp) {
						if (p.root || p.foot) {
							lift = Mathf.Max(lift, -distance);
						}
						distance = 0f;
					}
				} else {
					// Came in through the column's side: back to the side it came from.
					float centre = CollisionResolver.getPositionAngle(step);
					float side = Mathf.Sign(Mathf.DeltaAngle(centre, CollisionResolver.getPositionAngle(fromStep))) * Level.Instance.angleStep / 2f;
					data.mode = CollisionResolver.mode.horizontal;
					data.corrected = true;
					data.correctedPosition = CollisionResolver.toWorldPos(centre + side, to.y);
					blocked = true;
				}
			} else if (distance <= contactDistance) {
				data.mode = CollisionResolver.mode.vertical;
			} else {
				float corner = cornerHeight(data.posAngle, step, to.y, blockHeight);
				if (!float.IsNaN(corner)) {
					data.mode = CollisionResolver.mode.diagonal;
					data.correctedPosition = new Vector3(to.x, corner, to.z);
					distance = to.y - corner;
				}
			}
			p.vTerrainDistance = distance;
			p.shoudStayOnThisPoint = (p.hand && alignHand) || (p.foot && alignFoot);
			p.stayOnThisPoint = p.shoudStayOnThisPoint && (data.mode == CollisionResolver.mode.vertical || data.mode == CollisionResolver.mode.diagonal);
		}

		updateIK();

		if (ignoreCollision) {
			return move;
		}
		if (blocked) {
			move.x = 0f;
			move.z = 0f;
		}
		move.y += lift;
		return move;
	}

	/// <summary>
	/// Height of the top corner of a neighbouring column that the point rests on (within
	/// cornerDistance of its side and contactDistance of its top), or NaN.
	/// </summary>
	float cornerHeight(float angle, int step, float height, float blockHeight)
	{
		float centre = CollisionResolver.getPositionAngle(step);
		float half = Level.Instance.angleStep / 2f;
		for (int side = -1; side <= 1; side += 2) {
			float edge = centre + side * half;
			float gap = Mathf.Abs(Mathf.DeltaAngle(angle, edge)) * CollisionResolver.angleToLength;
			if (gap > cornerDistance) {
				continue;
			}
			int neighbour = CollisionResolver.getStep(edge + side * half);
			float top = col.getTerrain(neighbour) * blockHeight;
			if (Mathf.Abs(height - top) <= contactDistance) {
				return top;
			}
		}
		return float.NaN;
	}

	/// <summary>
	/// Hands the limb points to the IK: a limb that aligns gets its point, and full weight while
	/// the point is pushed out of the terrain.
	/// </summary>
	void updateIK()
	{
		if (ikControl == null) {
			ikControl = GetComponent<IKControl>();
		}
		if (ikControl == null || ikControl.setup == null) {
			return;
		}
		for (int i = 0; i < parts.Length; i++) {
			Point p = parts[i];
			AvatarIKGoal goal;
			if (!toAvatarGoal(p.ik, out goal)) {
				continue;
			}
			IKControl.IKSetup setup;
			if (!ikControl.setup.TryGetValue(goal, out setup)) {
				continue;
			}
			setup.enable = p.hand ? alignHand : alignFoot;
			if (!setup.enable) {
				continue;
			}
			setup.point = p;
			setup.positionWeight = p.lastData.corrected ? 1f : 0f;
			setup.lastMode = p.lastData.mode;
		}
	}

	static bool toAvatarGoal(IKGoal goal, out AvatarIKGoal avatarGoal)
	{
		switch (goal) {
			case IKGoal.LeftFoot:
				avatarGoal = AvatarIKGoal.LeftFoot;
				return true;
			case IKGoal.RightFoot:
				avatarGoal = AvatarIKGoal.RightFoot;
				return true;
			case IKGoal.LeftHand:
				avatarGoal = AvatarIKGoal.LeftHand;
				return true;
			case IKGoal.RightHand:
				avatarGoal = AvatarIKGoal.RightHand;
				return true;
			default:
				avatarGoal = AvatarIKGoal.LeftFoot;
				return false;
		}
	}
}
