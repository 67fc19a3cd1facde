using UnityEngine;

/// <summary>
/// A component of a runner that takes the score of what the runner does.
/// </summary>
public abstract class BonusReceiver : MonoBehaviour
{
}
