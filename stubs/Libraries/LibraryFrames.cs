// Shared by the library stand-ins (MAX, FishNet, store): runs actions on following frames of the engine's loop,
// and clears what the stand-ins keep when the engine is reset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class LibraryFrames
    {
        static readonly List<(long due, Action action)> pending = new List<(long, Action)>();
        static readonly List<Action> resets = new List<Action>();
        static long frame;

        static LibraryFrames()
        {
            EngineLoop.OnFrame += Tick;
            EngineLoop.OnReset += () => { pending.Clear(); foreach (var r in resets.ToArray()) r(); };
        }

        // Runs the action on the engine frame `frames` from now (1: the next frame).
        public static void Call(int frames, Action action) => pending.Add((frame + Math.Max(1, frames), action));

        // Runs the action each time the engine is reset.
        public static void OnReset(Action action) => resets.Add(action);

        static void Tick()
        {
            frame++;
            var due = pending.FindAll(p => p.due <= frame);
            if (due.Count == 0) return;
            pending.RemoveAll(p => p.due <= frame);
            foreach (var p in due)
            {
                try { p.action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
