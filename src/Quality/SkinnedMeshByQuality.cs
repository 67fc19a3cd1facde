/*
 * Same selection as MeshByQuality, but it sets the shared mesh of a SkinnedMeshRenderer whenever
 * QualityDependent reports a level.
 */
using UnityEngine;

namespace Quality
{
    [RequireComponent(typeof(SkinnedMeshRenderer))]
    public class SkinnedMeshByQuality : QualityDependent
    {
        public QualityMesh[] meshes;

        private SkinnedMeshRenderer filter;
        public SkinnedMeshRenderer Filter
        {
            get
            {
                if (filter == null)
                {
                    filter = GetComponent<SkinnedMeshRenderer>();
                }
                return filter;
            }
        }

        public override void QualityChanged(int quality)
        {
            // Picks the last entry whose level is at or below quality, so entries are read as
            // ascending; when nothing matches, the mesh is left unchanged.
            for (int i = meshes.Length - 1; i >= 0; i--)
            {
                if (meshes[i].quality <= quality)
                {
                    Filter.sharedMesh = meshes[i].mesh;
                    return;
                }
            }
        }

    }
}
