// Stand-in for UnityEngine.Events: UnityAction and UnityEvent (runtime listeners, invoked in the order added).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> calls = new List<Delegate>();
        public void RemoveAllListeners() => calls.Clear();
        // Listeners run in the order added; an exception goes to the caller (the engine's event system logs it).
        protected void InvokeAll(Action<Delegate> call) { foreach (var d in calls.ToArray()) call(d); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { if (call != null) calls.Add(call); }
        public void Invoke() => InvokeAll(d => ((UnityAction)d)());
    }
}
