// Stand-in for Unity: a NavMeshAgent with no navmesh. It walks a straight line to its destination
// and faces the way it moves.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete,
        PathPartial,
        PathInvalid
    }

    public class NavMeshAgent : Component
    {
        public float speed = 3.5f;

        private bool m_hasDestination;

        public Vector3 destination { get; private set; }

        public Vector3 velocity { get; private set; }

        /// <summary>
        /// Fixed at PathComplete here. Unity's value reflects the computed path, which can be
        /// partial or invalid.
        /// </summary>
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            m_hasDestination = true;
            return true;
        }

        internal void Move(float deltaTime)
        {
            Vector3 way = destination - transform.position;
            float distance = way.magnitude;
            velocity = Vector3.zero;
            if (m_hasDestination && distance > 0f)
            {
                Vector3 step = way * (Math.Min(speed * deltaTime, distance) / distance);
                transform.LookAt(destination);
                transform.position += step;
                velocity = step * (1f / deltaTime);
            }
        }
    }
}
