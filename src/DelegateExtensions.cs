using System;

public static class DelegateExtensions
{
	/// <summary>
	/// "DeclaringType.Method" of the delegate's target method, for log lines.
	/// </summary>
	public static string GetDelegateName(this Delegate callback)
	{
		return callback.Method.DeclaringType.Name + "." + callback.Method.Name;
	}
}
