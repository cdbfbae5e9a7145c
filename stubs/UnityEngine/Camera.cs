// Stand-in for Unity: an orthographic camera and a physics whose only collider is the ground,
// the plane y = 0.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Component
    {
        /// <summary>
        /// The screen's size; one pixel is one world unit.
        /// </summary>
        public int pixelWidth = 40, pixelHeight = 40;

        public static Camera main => Engine.All<Camera>().FirstOrDefault();

        /// <summary>
        /// Starts at the camera moved by the point's offset from the screen's centre, along its forward.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 offset = new Vector3(position.x - pixelWidth / 2f, position.y - pixelHeight / 2f, 0f);
            return new Ray(transform.position + transform.rotation * offset, transform.forward);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            if (ray.direction.y >= 0f || ray.origin.y < 0f)
            {
                return false;
            }
            hitInfo.point = ray.origin + ray.direction * (-ray.origin.y / ray.direction.y);
            return true;
        }
    }
}
