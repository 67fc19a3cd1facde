namespace UnityEngine
{
	/// <summary>
	/// Lifetime marker for Singleton&lt;T, L&gt;: the instance belongs to its scene.
	/// </summary>
	public sealed class DestroyOnLoad
	{
	}
}
