// Stand-in for the engine's Camera: a perspective camera that maps world points to screen pixels and back (nothing is drawn).
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        /// The first enabled camera tagged MainCamera.
        public static Camera main => Object.FindObjectsByType<Camera>(FindObjectsSortMode.InstanceID).FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public float aspect => (float)Screen.width / Screen.height;

        private float TanHalfFov => Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// Pixels from the bottom left; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float x = p.x / (p.z * TanHalfFov * aspect);
            float y = p.y / (p.z * TanHalfFov);
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, p.z);
        }

        /// From the near plane through the given pixel.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = position.x / Screen.width * 2f - 1f;
            float y = position.y / Screen.height * 2f - 1f;
            Vector3 local = new Vector3(x * TanHalfFov * aspect, y * TanHalfFov, 1f);
            Vector3 world = transform.rotation * local;
            return new Ray(transform.position + world * nearClipPlane, world);
        }
    }
}
