using System;
using UnityEngine;

/// <summary>
/// One part of the end screen that is animated in, timeOffset seconds (real time) after the part
/// before it.
/// </summary>
[Serializable]
public class ShowPart
{
    public Transform part;
    public float timeOffset;
}
