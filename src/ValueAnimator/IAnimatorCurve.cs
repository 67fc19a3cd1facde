namespace ValueAnimator
{
	/// <summary>
	/// An easing curve: maps normalised time (0-1) to normalised progress.
	/// </summary>
	public interface IAnimatorCurve
	{
		float process(float time);
	}
}
