using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene's background; the end screen takes its colour from actualBackground.
/// </summary>
public class BackgroundAnimator2 : MonoBehaviour
{
    public Graphic actualBackground;
}
