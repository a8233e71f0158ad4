// Stand-in for the Unity engine (UnityEngine): audio and the Animator. No sound and no animation:
// AudioSource keeps its playing state.

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip() { }

        /// <summary>Length in seconds; the blank placeholder clips last one second.</summary>
        public float length { get; internal set; } = 1f;
    }

    /// <summary>Plays nothing. With a clip, isPlaying is true from Play (or PlayDelayed) until Stop or, for a
    /// clip that does not loop, until its length has passed in game time.</summary>
    public sealed class AudioSource : Behaviour
    {
        private bool m_Playing;
        private float m_StartTime;   // game time at which the clip starts

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying => m_Playing && clip != null && (loop || Time.time - m_StartTime < clip.length);

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            m_Playing = true;
            m_StartTime = Time.time + delay;
        }

        public void Stop() => m_Playing = false;
    }

    /// <summary>Data an animation event hands to its receiver (no animation runs here, so none fire by themselves).</summary>
    public sealed class AnimationEvent
    {
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
    }

    /// <summary>No state machine: its calls do nothing.</summary>
    public sealed class Animator : Behaviour
    {
        public void SetTrigger(string name) { }

        public void Play(string stateName) { }
    }
}
