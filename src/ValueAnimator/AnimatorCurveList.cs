namespace ValueAnimator
{
	/// <summary>
	/// The easing curves an inspector-built animation can pick; Custom uses its own AnimationCurve.
	/// </summary>
	public enum AnimatorCurveList
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		SmoothestEaseInOut,
		Custom
	}
}
