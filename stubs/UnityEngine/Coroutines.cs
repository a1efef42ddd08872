// Stand-in for UnityEngine's coroutine types: Coroutine, YieldInstruction, WaitForSeconds and friends, CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; private set; }
        /// <summary>
        /// allowSceneActivation is only stored here, and Complete marks the operation done whatever
        /// it holds. In Unity, a scene load with allowSceneActivation false stops at progress 0.9,
        /// and isDone stays false until the flag is set.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        internal Action<AsyncOperation> tick;   // advanced once a frame by the loop until done
        internal void Complete()
        {
            if (isDone) return;
            progress = 1f; isDone = true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { None, Frame, Time, EndOfFrame, Fixed, Routine, Condition }
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Wait wait; int frame; float until; Coroutine other; Func<bool> condition;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner; root = routine; stack.Push(routine);
        }

        internal void Stop() { done = true; owner?.coroutines.Remove(this); }

        // Whether the current wait is over in this phase of the loop.
        internal bool Ready(Engine.Phase phase)
        {
            switch (wait)
            {
                case Wait.Frame: return phase == Engine.Phase.Update && Time.frameCount > frame;
                case Wait.Time: return phase == Engine.Phase.Update && Time.time >= until;
                case Wait.EndOfFrame: return phase == Engine.Phase.EndOfFrame;
                case Wait.Fixed: return phase == Engine.Phase.Fixed;
                case Wait.Routine: return other.done && phase == Engine.Phase.Update;
                case Wait.Condition: return phase == Engine.Phase.Update && condition();
                default: return true;
            }
        }

        internal void Advance()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                if (SetWait(top.Current)) return;
            }
        }

        bool SetWait(object y)
        {
            wait = Wait.Frame; frame = Time.frameCount;
            switch (y)
            {
                case null: return true;
                case WaitForSeconds w: wait = Wait.Time; until = Time.time + w.seconds; return true;
                case WaitForEndOfFrame _: wait = Wait.EndOfFrame; return true;
                case WaitForFixedUpdate _: wait = Wait.Fixed; return true;
                case Coroutine c: if (c.done) { wait = Wait.None; return false; } wait = Wait.Routine; other = c; return true;
                case AsyncOperation op: if (op.isDone) { wait = Wait.None; return false; } wait = Wait.Condition; condition = () => op.isDone; return true;
                case IEnumerator e: wait = Wait.None; stack.Push(e); return false;
                // Unity's coroutines do not wait on a Task. This stub resumes only once the task
                // has completed.
                case Task t: if (t.IsCompleted) { wait = Wait.None; return false; } wait = Wait.Condition; condition = () => t.IsCompleted; return true;
            }
            // For any other yielded object, Unity waits one frame. This stub first looks for a
            // bool keepWaiting, IsDone or isDone property by reflection and waits on it, and waits
            // one frame only when none is found.
            var kw = y.GetType().GetProperty("keepWaiting", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (kw != null && kw.PropertyType == typeof(bool))
            {
                if (!(bool)kw.GetValue(y)) { wait = Wait.None; return false; }
                wait = Wait.Condition; condition = () => !(bool)kw.GetValue(y); return true;
            }
            var isDone = y.GetType().GetProperty("IsDone") ?? y.GetType().GetProperty("isDone");
            if (isDone != null && isDone.PropertyType == typeof(bool))
            {
                if ((bool)isDone.GetValue(y)) { wait = Wait.None; return false; }
                wait = Wait.Condition; condition = () => (bool)isDone.GetValue(y); return true;
            }
            return true;
        }
    }
}
