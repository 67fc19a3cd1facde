using System;

/// <summary>
/// An action handed to Invoker.InvokeDelayed; one instance can be kept and scheduled again.
/// </summary>
public class Invokable
{
	public readonly Action action;

	public Invokable(Action action)
	{
		this.action = action;
	}
}
