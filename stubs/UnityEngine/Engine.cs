// Stand-in for Unity: the engine's own part, which is not Unity API. It holds the scene's objects,
// runs one frame, and sets serialized fields as Unity's scene loader does.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();

        /// <summary>
        /// Empties the scene and the input.
        /// </summary>
        public static void NewScene()
        {
            s_objects.Clear();
            Input.buttonsDown.Clear();
            Input.keysHeld.Clear();
        }

        /// <summary>
        /// Sets a [SerializeField] private field by name.
        /// </summary>
        public static void SetSerializedField(Component component, string name, object value) =>
            component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);

        /// <summary>
        /// One frame: Start on each behaviour before its first Update, Update on every behaviour,
        /// then the agents move, the animators play on, and one-frame input is cleared.
        /// </summary>
        public static void Frame()
        {
            var behaviours = All<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours.Where(b => !b.m_started))
            {
                behaviour.m_started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in behaviours)
            {
                Call(behaviour, "Update");
            }
            foreach (var agent in All<NavMeshAgent>())
            {
                agent.Move(Time.deltaTime);
            }
            foreach (var animator in All<Animator>())
            {
                animator.Play(Time.deltaTime);
            }
            Input.buttonsDown.Clear();
        }

        internal static IEnumerable<T> All<T>() where T : Component => s_objects.SelectMany(o => o.components.OfType<T>());

        private static void Call(MonoBehaviour behaviour, string method) =>
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
    }
}
