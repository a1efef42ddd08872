// Stand-in for UnityEngine's Animator, ParticleSystem and AudioSource: they keep what they were told to play, in game time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name; internal float start, speed;
        public int shortNameHash => Animator.StringToHash(name);
        public bool IsName(string stateName) => name == stateName;
        public float normalizedTime => (Time.time - start) * speed;
    }

    // Keeps the state it was told to play and the parameters it was given; no controller runs.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "";
        float stateStart;
        public float speed { get; set; } = 1f;
        public string CurrentState => state;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            state = stateName ?? "";
            stateStart = Time.time - (normalizedTime > 0 ? normalizedTime : 0);
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(names.TryGetValue(stateNameHash, out var n) ? n : stateNameHash.ToString(), layer, normalizedTime);
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = state, start = stateStart, speed = speed };

        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;

        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                names[h] = name;
                return h;
            }
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    // Plays for main.duration of game time (forever when main.loop), then isPlaying turns false.
    public sealed class ParticleSystem : Component
    {
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem p) { ps = p; }
            public float duration { get => ps.m_Duration; set => ps.m_Duration = Mathf.Max(0.05f, value); }
            public bool loop { get => ps.m_Loop; set => ps.m_Loop = value; }
            public float simulationSpeed { get => ps.m_Speed; set => ps.m_Speed = value; }
        }

        [SerializeField] float m_Duration = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_Speed = 1f;
        bool playing, paused;
        float startTime, pausedTime;

        public MainModule main => new MainModule(this);
        public float time => !playing ? 0 : ((paused ? pausedTime : Time.time) - startTime) * m_Speed;
        public bool isPlaying { get { if (!playing || paused) return false; if (!m_Loop && time >= m_Duration) playing = false; return playing; } }
        public bool isPaused => playing && paused;
        public bool isStopped => !isPlaying && !paused;

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (ps.isPaused) { ps.startTime += Time.time - ps.pausedTime; ps.paused = false; continue; }
                if (ps.isPlaying) continue;
                ps.playing = true; ps.paused = false; ps.startTime = Time.time;
            }
        }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Systems(withChildren)) { ps.playing = false; ps.paused = false; }
        }
        public void Pause(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) if (ps.isPlaying) { ps.paused = true; ps.pausedTime = Time.time; }
        }
        // Removes the particles alive now; whether it plays does not change.
        public void Clear(bool withChildren = true) { }
    }

    // Keeps every clip it plays (PlayedClips); isPlaying lasts the clip's length in game time, or forever when looping.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute, loop;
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
        public void PlayOneShot(AudioClip c, float volumeScale = 1f)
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
