using Facebook.Unity;
using ValueAnimator;

/// <summary>
/// Occurs when gesture is processed.
/// </summary>
public class GestureUsed : BelderaEvent<GestureUsed> { }

/// <summary>
/// Occurs when gesture data is in queue but isn't applied to game.
/// </summary>
public class GestureCanceled : BelderaEvent<GestureCanceled> { }
