namespace UnityEngine
{
	/// <summary>
	/// Lifetime marker for Singleton&lt;T, L&gt;: the instance survives scene loads.
	/// </summary>
	public sealed class DontDestroyOnLoad
	{
	}
}
