using UnityEngine;

/// <summary>
/// Breaks deleted pieces into particles: each cube of the piece gives way to the level's cube
/// particle effect.
/// </summary>
public class CubeToParticles : Singleton<CubeToParticles, DestroyOnLoad>
{
    /// <summary>
    /// Seconds an effect stays before it is removed.
    /// </summary>
    public float particleLifetime = 2f;

    public void replaceHandler(PartHandler handler)
    {
        var prefab = Level.Instance.cubeParticlePrefab;
        for (int i = 0; i < handler.blocks.Length; i++)
        {
            var block = handler.blocks[i];
            if (block == null)
            {
                continue;
            }

            if (prefab != null)
            {
                Destroy(Instantiate(prefab, block.position, block.rotation), particleLifetime);
            }
            Destroy(block.gameObject);
        }
    }
}
