using UnityEngine;

/// <summary>
/// A text effect that writes into a text component of type T on its own object.
/// </summary>
public abstract class TextEffect<T> : TextEffect where T : Component
{
   public T text;
}
