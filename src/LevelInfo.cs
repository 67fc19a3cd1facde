using System;
using UnityEngine;

/// <summary>
/// One level of the game: what the level select shows of it and the settings its scene plays
/// with.
/// </summary>
[Serializable]
public class LevelInfo
{
    public string name;
    /// <summary>
    /// Name of the scene that plays the level.
    /// </summary>
    public string levelName;
    public Sprite image;
    public Color background1;
    public Color background2;
    public Color mainColor;
    public int resurrectPrice;
}
