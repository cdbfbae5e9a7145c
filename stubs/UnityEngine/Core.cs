// Stand-in for Unity: the members of UnityEngine that the scripts call, in their plainest form.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        /// <summary>
        /// The angle between two directions in degrees, 0 to 180.
        /// </summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            // A zero-length direction makes this 0 divided by 0, and the result is NaN. Unity's
            // Vector3.Angle returns 0 when either vector is near zero.
            float cos = (from.x * to.x + from.y * to.y + from.z * to.z) / (from.magnitude * to.magnitude);
            return (float)(Math.Acos(Math.Clamp(cos, -1f, 1f)) * 180.0 / Math.PI);
        }

        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    /// <summary>
    /// Kept as Euler angles in degrees, each in [0, 360); applied as Unity does: z, then x, then y.
    /// y is up, and a yaw of 90 faces +x.
    /// </summary>
    public struct Quaternion
    {
        private Vector3 m_euler;

        public Vector3 eulerAngles => m_euler;

        /// <summary>
        /// The wrapped angles are kept as given, and eulerAngles returns them unchanged. Unity
        /// stores a unit quaternion, and its eulerAngles may return a different but equivalent
        /// triple.
        /// </summary>
        public static Quaternion Euler(Vector3 euler) =>
            new Quaternion { m_euler = new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z)) };

        private static float Wrap(float degrees) => (degrees % 360f + 360f) % 360f;

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            double rx = q.m_euler.x * Math.PI / 180.0, ry = q.m_euler.y * Math.PI / 180.0, rz = q.m_euler.z * Math.PI / 180.0;
            double x = v.x * Math.Cos(rz) - v.y * Math.Sin(rz), y = v.x * Math.Sin(rz) + v.y * Math.Cos(rz);
            double y2 = y * Math.Cos(rx) - v.z * Math.Sin(rx), z2 = y * Math.Sin(rx) + v.z * Math.Cos(rx);
            return new Vector3((float)(x * Math.Cos(ry) + z2 * Math.Sin(ry)), (float)y2, (float)(z2 * Math.Cos(ry) - x * Math.Sin(ry)));
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool m_started;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;

        public Vector3 forward => rotation * new Vector3(0f, 0f, 1f);

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            float length = direction.magnitude;
            if (length > 0f)
            {
                rotation = Quaternion.Euler(new Vector3((float)(-Math.Asin(direction.y / length) * 180.0 / Math.PI),
                    (float)(Math.Atan2(direction.x, direction.z) * 180.0 / Math.PI), 0f));
            }
        }
    }

    public class GameObject
    {
        private readonly List<Component> m_components = new List<Component>();

        public Transform transform { get; }

        public GameObject()
        {
            Engine.s_objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            m_components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => m_components.OfType<T>().FirstOrDefault();

        internal IEnumerable<Component> components => m_components;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The argument is ignored here: AddComponent never adds the required component, as Unity
        /// does.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public enum KeyCode
    {
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow
    }

    /// <summary>
    /// The host sets the input for the frame; buttonsDown is cleared at the end of each frame.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static readonly HashSet<int> buttonsDown = new HashSet<int>();
        public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();

        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);

        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 here; Unity reports each frame's measured duration.
        /// </summary>
        public static float deltaTime => 1f / 60f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
