/*
 * Swaps the MeshFilter's shared mesh to match the quality level, which QualityDependent delivers
 * when enabled and on each later change.
 */
using UnityEngine;

namespace Quality
{
    [RequireComponent(typeof(MeshFilter))]
    public class MeshByQuality : QualityDependent
    {
        public QualityMesh[] meshes;

        private MeshFilter filter;
        public MeshFilter Filter
        {
            get
            {
                if (filter == null)
                {
                    filter = GetComponent<MeshFilter>();
                }
                return filter;
            }
        }

        public override void QualityChanged(int quality)
        {
            // Scans from the end and takes the last entry whose level does not exceed quality.
            // With levels [0, 2], quality 3 picks entry 1 and quality 1 picks entry 0; if no entry
            // qualifies, the mesh stays as it is.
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
