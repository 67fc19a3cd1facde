// Stand-in for the Unity engine's Camera: holds its values and renders nothing. Camera.main is the first
// enabled camera tagged "MainCamera".
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")); }
        }

        public float fieldOfView { get; set; } = 60f;

        /// <summary>Projects a world point to pixels: x and y from the bottom left, z the distance in front.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = transform.InverseTransformPoint(position);
            float halfHeight = p.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = p.x / (halfHeight * aspect), y = p.y / halfHeight;
            return new Vector3((x + 1f) * 0.5f * pixelWidth, (y + 1f) * 0.5f * pixelHeight, p.z);
        }

        public float nearClipPlane { get; set; } = 0.3f;

        /// <summary>The ray from the near plane through the pixel (x and y from the bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = position.x / pixelWidth * 2f - 1f, y = position.y / pixelHeight * 2f - 1f;
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var direction = transform.rotation * new Vector3(x * halfHeight * aspect, y * halfHeight, 1f);
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
    }
}
