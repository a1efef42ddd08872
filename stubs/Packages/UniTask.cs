// Stand-in for UniTask (Cysharp.Threading.Tasks): single-threaded `async UniTask` methods that await Addressables
// loads; continuations run on the frame loop, never on other threads.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus { Pending, Succeeded, Faulted, Canceled }

    // The shared completion state of a task.
    public class UniTaskPromise
    {
        internal UniTaskStatus status;
        internal Exception error;
        internal Action continuation;
        internal Action moveNext;   // the boxed state machine of an async method
        public bool IsDone => status != UniTaskStatus.Pending;
        internal void OnCompleted(Action c) { if (IsDone) c(); else continuation += c; }
        internal void Finish(Exception e = null)
        {
            if (IsDone) return;
            error = e;
            status = e == null ? UniTaskStatus.Succeeded : e is OperationCanceledException ? UniTaskStatus.Canceled : UniTaskStatus.Faulted;
            var c = continuation; continuation = null; c?.Invoke();
        }
        internal void Check() { if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw(); }
    }
    public class UniTaskPromise<T> : UniTaskPromise
    {
        internal T result;
        internal void Finish(T value) { result = value; Finish(); }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        internal readonly UniTaskPromise promise;
        internal UniTask(UniTaskPromise p) { promise = p; }
    }

    /// <summary>
    /// Unlike UniTask's own UniTask&lt;T&gt;, this one has no method builder, so it cannot be the
    /// return type of an async method here; it only wraps Addressables loads.
    /// </summary>
    public readonly struct UniTask<T>
    {
        internal readonly UniTaskPromise<T> promise;
        internal UniTask(UniTaskPromise<T> p) { promise = p; }

        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask<T> t;
            internal Awaiter(UniTask<T> t) { this.t = t; }
            public bool IsCompleted => t.promise == null || t.promise.IsDone;
            public T GetResult() { if (t.promise == null) return default; t.promise.Check(); return t.promise.result; }
            public void OnCompleted(Action continuation) { if (t.promise == null) continuation(); else t.promise.OnCompleted(continuation); }
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    public static class UniTaskExtensions
    {
        // Lets the task run on; an error it ends with is logged.
        public static void Forget(this UniTask task)
        {
            var p = task.promise;
            p?.OnCompleted(() => { if (p.status == UniTaskStatus.Faulted) Debug.LogException(p.error); });
        }

        public static UniTask<T>.Awaiter GetAwaiter<T>(this AsyncOperationHandle<T> handle) => handle.ToUniTask().GetAwaiter();
        public static UniTask<T> ToUniTask<T>(this AsyncOperationHandle<T> handle)
        {
            var p = new UniTaskPromise<T>();
            handle.Completed += h =>
            {
                if (h.Status == AsyncOperationStatus.Succeeded) p.Finish(h.Result);
                else p.Finish(h.OperationException ?? new Exception("Addressables load failed"));
            };
            return new UniTask<T>(p);
        }
    }

    // The builder that lets `async UniTask` methods compile and run.
    public struct AsyncUniTaskMethodBuilder
    {
        UniTaskPromise p;
        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { p = new UniTaskPromise() };
        public UniTask Task => new UniTask(p);
        public void Start<TSM>(ref TSM sm) where TSM : IAsyncStateMachine => sm.MoveNext();
        public void SetStateMachine(IAsyncStateMachine sm) { }
        public void SetResult() => p.Finish();
        public void SetException(Exception e) => p.Finish(e);
        public void AwaitOnCompleted<TA, TSM>(ref TA a, ref TSM sm) where TA : INotifyCompletion where TSM : IAsyncStateMachine => a.OnCompleted(Builders.Resume(p, ref sm));
        public void AwaitUnsafeOnCompleted<TA, TSM>(ref TA a, ref TSM sm) where TA : ICriticalNotifyCompletion where TSM : IAsyncStateMachine => a.UnsafeOnCompleted(Builders.Resume(p, ref sm));
    }

    static class Builders
    {
        // Boxes the state machine once; the promise is shared by every copy of the builder.
        internal static Action Resume<TSM>(UniTaskPromise p, ref TSM sm) where TSM : IAsyncStateMachine
        {
            if (p.moveNext == null) { IAsyncStateMachine box = sm; p.moveNext = box.MoveNext; }
            return p.moveNext;
        }
    }
}
