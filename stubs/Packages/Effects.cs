// Stand-in for UnityEngine's Animator, ParticleSystem and AudioSource: they keep what they were told to play, in game time.
using System.Collections.Generic;

namespace UnityEngine
{
    // Keeps the state it was told to play; no controller runs.
    public class Animator : Behaviour
    {
        public string CurrentState { get; private set; } = "";
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => CurrentState = stateName ?? "";
    }

    // Plays for its duration of game time (forever when main.loop), then isPlaying turns false.
    public sealed class ParticleSystem : Component
    {
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem p) { ps = p; }
            public bool loop { get => ps.m_Loop; set => ps.m_Loop = value; }
        }

        [SerializeField] float m_Duration = 1f;
        [SerializeField] bool m_Loop;
        bool playing;
        float startTime;

        public MainModule main => new MainModule(this);
        public float time => !playing ? 0 : Time.time - startTime;
        public bool isPlaying { get { if (!playing) return false; if (!m_Loop && time >= m_Duration) playing = false; return playing; } }

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play()
        {
            foreach (var ps in Systems(true))
            {
                if (ps.isPlaying) continue;
                ps.playing = true; ps.startTime = Time.time;
            }
        }
        public void Stop(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) { ps.playing = false; }
        }
        // Removes the particles alive now; whether it plays does not change.
        public void Clear() { }
    }

    // Keeps every clip it plays (PlayedClips); isPlaying lasts the clip's length in game time, or forever when looping.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool loop;
        public readonly List<AudioClip> PlayedClips = new List<AudioClip>();
        bool playing, paused;
        float startTime, pausedTime, oneShotEnd = float.NegativeInfinity;

        float Length(AudioClip c) => c == null ? 0 : c.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
        public float time => playing ? (paused ? pausedTime : Time.time) - startTime : 0;
        public bool isPlaying
        {
            get
            {
                if (playing && !paused && (loop || time < Length(clip))) return true;
                return Time.time < oneShotEnd;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            playing = true; paused = false; startTime = Time.time;
            PlayedClips.Add(clip);
        }
        public void PlayOneShot(AudioClip c)
        {
            if (c == null) return;
            PlayedClips.Add(c);
            oneShotEnd = Mathf.Max(oneShotEnd, Time.time + Length(c));
        }
        public void Stop() { playing = false; paused = false; oneShotEnd = float.NegativeInfinity; }
        public void Pause() { if (playing && !paused) { paused = true; pausedTime = Time.time; } }
        public void UnPause() { if (paused) { startTime += Time.time - pausedTime; paused = false; } }
    }
}
