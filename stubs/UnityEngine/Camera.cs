// Stand-in for Unity's Camera: a perspective camera looking along its forward axis, projecting
// onto a screen of Screen.width by Screen.height pixels; nothing is rendered.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        public static Camera main
        {
            get
            {
                foreach (Camera camera in Runtime.FindAll(typeof(Camera), false))
                {
                    if (camera.CompareTag("MainCamera")) return camera;
                }
                return null;
            }
        }

        float HalfHeight(float depth) { return depth * (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeight(local.z), halfWidth = halfHeight * Screen.width / Screen.height;
            return new Vector3(0.5f + local.x / (2f * halfWidth), 0.5f + local.y / (2f * halfHeight), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeight(position.z), halfWidth = halfHeight * Screen.width / Screen.height;
            var local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        /// <summary>From the point's place on the near plane, away from the camera.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var onNearPlane = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(onNearPlane, onNearPlane - transform.position);
        }
    }
}
