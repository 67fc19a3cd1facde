namespace ValueAnimator
{
	/// <summary>
	/// The property an inspector-built animation value drives.
	/// </summary>
	public enum Attribute
	{
		None,
		MultiValue,
		GraphicColor,
		GroupOpacity,
		TMPFontSize,
		Anchors,
		Rotation,
		LocalPosition,
		Offset,
		Position,
		Scale,
		ScaleUnclamped,
		Size
	}
}
