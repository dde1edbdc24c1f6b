// Stand-in for UnityEngine (Unity 4 engine): ParticleSystem (play time, emission and particle lifetimes advance with Time; nothing drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        public partial struct Particle
        {
            public Vector3 position, velocity, axisOfRotation;
            public float lifetime, startLifetime, size, rotation, angularVelocity;
            public Color32 color;
        }

        List<Particle> m_Particles = new List<Particle>();
        float m_Time, m_Delay, m_Emit, m_Last;
        bool m_Playing, m_Paused, m_Emitting;
        int m_Id;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;

        public float time { get { Advance(); return m_Time; } }
        public int particleCount { get { Advance(); return m_Particles.Count; } }
        public bool isPlaying { get { Advance(); return m_Playing && !m_Paused; } }

        // Runs from the first use (as if played on awake); a clone starts over.
        void Advance()
        {
            float now = Time.time;
            if (m_Id != GetInstanceID())
            {
                m_Id = GetInstanceID();
                m_Particles = new List<Particle>();
                m_Time = m_Emit = 0f;
                m_Delay = startDelay;
                m_Playing = m_Emitting = playOnAwake;
                m_Paused = false;
                m_Last = now;
            }
            float dt = (now - m_Last) * playbackSpeed;
            m_Last = now;
            if (dt <= 0f || !m_Playing || m_Paused || !gameObject.activeInHierarchy) return;
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                var p = m_Particles[i];
                p.lifetime -= dt;
                p.position += p.velocity * dt;
                if (p.lifetime <= 0f) m_Particles.RemoveAt(i); else m_Particles[i] = p;
            }
            float run = dt - Mathf.Min(m_Delay, dt);
            m_Delay -= dt - run;
            if (m_Emitting && run > 0f)
            {
                if (enableEmission)
                    for (m_Emit += emissionRate * run; m_Emit >= 1f; m_Emit -= 1f)
                        m_Particles.Add(new Particle { position = transform.position, lifetime = startLifetime, startLifetime = startLifetime, size = startSize, color = startColor });
                m_Time += run;
                if (m_Time >= duration)
                {
                    if (loop && duration > 0f) m_Time %= duration;
                    else { m_Time = duration; m_Emitting = false; }
                }
            }
            if (!m_Emitting && m_Particles.Count == 0) m_Playing = false;
        }

        public void Emit(Particle particle)
        {
            Advance();
            if (particle.lifetime <= 0f) return;
            m_Particles.Add(particle);
            m_Playing = true;
        }

        public void Play()
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.Advance();
                if (!ps.m_Playing) { ps.m_Time = 0f; ps.m_Delay = ps.startDelay; }
                ps.m_Playing = ps.m_Emitting = true;
                ps.m_Paused = false;
            }
        }

        public void Pause()
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>()) { ps.Advance(); if (ps.m_Playing) ps.m_Paused = true; }
        }

        public void Clear(bool withChildren)
        {
            foreach (var ps in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) { ps.Advance(); ps.m_Particles.Clear(); }
        }
    }
}
