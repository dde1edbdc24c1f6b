// Stand-in for UnityEngine (Unity 4 engine): AudioClip and AudioSource (playback time kept in real time; no sound).
namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        public float length { get; set; }
    }

    public partial class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_Start;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;

        /// <summary>
        /// Not wrapped for looping clips, unlike Unity, whose time stays within the clip length.
        /// </summary>
        public float time => m_Playing ? Time.realtimeSinceStartup - m_Start : 0f;

        public bool isPlaying
        {
            get
            {
                if (m_Playing && !loop && (clip == null || time >= clip.length)) m_Playing = false;
                return m_Playing;
            }
        }

        public void Play() { m_Playing = true; m_Start = Time.realtimeSinceStartup; }
        public void Stop() => m_Playing = false;
    }
}
