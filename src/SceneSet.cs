using UnityEngine;

/// <summary>
/// The level that the loaded scene plays, and the materials its built objects start with.
/// </summary>
public class SceneSet : Singleton<SceneSet, DestroyOnLoad>
{
    public LevelInfo actualScene = new LevelInfo();
    public Material[] defMaterial;
}
