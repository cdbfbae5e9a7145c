// Stand-in for Unity: an Animator with no animation. The controller asset is art, so the scene
// fills a placeholder for it, and every state is a one-second clip.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Component
    {
        /// <summary>
        /// Placeholder for the controller: the state that each trigger enters.
        /// </summary>
        public readonly Dictionary<string, string> triggerStates = new Dictionary<string, string>();

        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private string m_state = "";
        private float m_time;

        public void SetTrigger(string name)
        {
            if (triggerStates.TryGetValue(name, out string state))
            {
                m_state = state;
                m_time = 0f;
            }
        }

        public void SetFloat(string name, float value) => m_floats[name] = value;

        public float GetFloat(string name) => m_floats.TryGetValue(name, out float value) ? value : 0f;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(m_state, m_time);

        internal void Play(float deltaTime) => m_time += deltaTime;
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_name;

        public AnimatorStateInfo(string name, float normalizedTime)
        {
            m_name = name;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        public bool IsName(string name) => name == m_name;
    }
}
