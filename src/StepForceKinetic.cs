/// <summary>
/// The forced kinetic mode of a runner's animation step, as MotionControl.setForceKinetic takes it.
/// </summary>
public static class StepForceKinetic
{
	public static class mode
	{
		/// <summary>
		/// Kinetic movement forced off.
		/// </summary>
		public const int off = -1;
		/// <summary>
		/// Forcing released: kinetic movement follows the runner's state again.
		/// </summary>
		public const int controlled = 0;
		/// <summary>
		/// Kinetic movement forced on.
		/// </summary>
		public const int on = 1;
	}
}
