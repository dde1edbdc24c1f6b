// Stand-in for UnityEngine (Unity 4 engine): legacy Animation, AnimationState and AnimationClip (clip time advances with Time).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public partial class AnimationState
    {
        internal Animation m_Owner;
        internal AnimationClip m_Clip;
        internal bool m_Enabled;
        float m_Time, m_Last;

        public string name { get; set; }
        public float length => m_Clip != null ? m_Clip.length : 0f;
        public float speed { get; set; } = 1f;

        public float time { get { Advance(); return m_Time; } set { Advance(); m_Time = value; } }

        internal void Advance()
        {
            float now = Time.time, dt = now - m_Last;
            m_Last = now;
            if (!m_Enabled || !m_Owner.enabled || !m_Owner.gameObject.activeInHierarchy) return;
            m_Time += dt * speed;
            // A clip plays once: at its end the state stops and rewinds.
            if (m_Time >= length) { m_Enabled = false; m_Time = 0f; }
        }

        internal void Set(bool enabled, bool rewind)
        {
            Advance();
            m_Enabled = enabled;
            if (rewind) m_Time = 0f;
        }
    }

    public partial class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_States = new List<AnimationState>();
        int m_Id;

        // The default clip, and every clip the component carries (the stand-in's way to give it clips).
        public AnimationClip clip { get; set; }
        public AnimationClip[] clips { get; set; } = new AnimationClip[0];
        public bool playAutomatically { get; set; } = true;

        // States are made at first use (then the default clip starts if playAutomatically), and again in a clone.
        List<AnimationState> States()
        {
            if (m_Id == GetInstanceID()) return m_States;
            m_Id = GetInstanceID();
            m_States = new List<AnimationState>();
            var all = new List<AnimationClip>(clips ?? new AnimationClip[0]);
            if (clip != null && !all.Contains(clip)) all.Insert(0, clip);
            foreach (var c in all)
                if (c != null) m_States.Add(new AnimationState { m_Owner = this, m_Clip = c, name = c.name });
            // Unity starts the default clip when the object starts; this stub starts it only when
            // a call first builds the states.
            if (playAutomatically && clip != null) Play(clip.name);
            return m_States;
        }

        public bool isPlaying
        {
            get
            {
                foreach (var s in States()) { s.Advance(); if (s.m_Enabled) return true; }
                return false;
            }
        }

        public bool Play() => clip != null && Play(clip.name);

        // Plays the named clip from where it is and stops the others.
        public bool Play(string animation)
        {
            var target = States().Find(s => s.name == animation);
            if (target == null) return false;
            foreach (var s in m_States) if (s != target) s.Set(false, true);
            target.Set(true, false);
            return true;
        }

        public void Stop()
        {
            foreach (var s in States()) s.Set(false, true);
        }

        public IEnumerator GetEnumerator() => States().ToArray().GetEnumerator();
    }
}
