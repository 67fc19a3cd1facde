/*
 * Circles an object around the level at speed steps per second in the chosen direction. Its height
 * eases toward one above the tallest terrain at its step and the next two steps ahead. Each listed
 * part spins about its axes.
 */
using UnityEngine;
using System;

public class OldBonusPoint : MonoBehaviour
{
	public MotionControl.Direction direction;
	public float speed = 1f;
	public float smooth = 1f;
	
	[SerializeField]
	public AnimatedPart[] parts;
	float positionAngle;
	int step;
	float stepPosition;
	float height;
	TerrainGenerator terrain;
	
	void Start ()
	{
		// Starts half a circle (circleSteps/2) away from the player's corrected step.
		positionAngle = -CollisionResolver.normalizeStep(Level.Instance.Mc.stepCorrected + Level.Instance.circleSteps/2) * CollisionResolver.lengthToAngle;
		terrain = Level.Instance.terrain;
	}
	
	void Update ()
	{
		// The integer value of direction sets the sign of the movement around the circle.
		positionAngle += -(int)direction*CollisionResolver.lengthToAngle*speed*Time.deltaTime;
		step = CollisionResolver.getStep(positionAngle);
		stepPosition = CollisionResolver.getStepPosition(positionAngle, 1f);
		
		int heightBelow = Mathf.Max(new int[]{terrain.terrain[CollisionResolver.normalizeStep(step + (int)direction)], terrain.terrain[CollisionResolver.normalizeStep(step + (int)direction*2)], terrain.terrain[step]});
		// Example: y 2, target 4, fraction 0.1 moves y to 2.2.
		height = Mathf.Lerp(transform.position.y, heightBelow+1, Time.deltaTime*smooth*speed);
		
		transform.position = CollisionResolver.toWorldPos(positionAngle, height);
		
		for(int i = 0; i < parts.Length; i++)
		{
			// Rotates in Y, Z, X order, by rotationSpeed degrees per second.
			parts[i].transform.Rotate(Vector3.up, Time.deltaTime*parts[i].rotationSpeed.y);
			parts[i].transform.Rotate(Vector3.forward, Time.deltaTime*parts[i].rotationSpeed.z);
			parts[i].transform.Rotate(Vector3.right, Time.deltaTime*parts[i].rotationSpeed.x);
		}
	}
	
	[Serializable]
	public class AnimatedPart
	{
		public Transform transform;
		public Vector3 rotationSpeed;
	}
}
