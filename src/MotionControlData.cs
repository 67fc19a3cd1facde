using System;

/// <summary>
/// The runner's motion state that MotionControl works on and shows in the inspector.
/// </summary>
[Serializable]
public class MotionControlData
{
	public float positionAngle;
	public float stepPosition;
	public float footsOrder;
	public float speed;
	public float distanceToGround;
	public float fallingTimeSmoothed;
	public MotionControl.Direction direction = MotionControl.Direction.Right;
	public bool correctAngle;
	public bool isRunning;
	public bool gravity;
	public bool snapHands;
	public bool snapFoots;
	public bool kineticSpeed;
	public bool forceKinetic;
	public bool syncSpeed;
	public bool newgesture;
	public bool inFallSmoothed;
}
