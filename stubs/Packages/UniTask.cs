// Stand-in for UniTask (Cysharp.Threading.Tasks): single-threaded tasks whose waits are checked once a frame from
// EngineLoop.OnFrame; continuations run on the frame loop, never on other threads.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming { Initialization, EarlyUpdate, FixedUpdate, PreUpdate, Update, PreLateUpdate, PostLateUpdate }
    public enum DelayType { DeltaTime, UnscaledDeltaTime, Realtime }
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

    // Waits checked each frame: a check returns true when its wait is over.
    static class FrameRunner
    {
        static readonly List<Func<bool>> checks = new List<Func<bool>>();
        internal static void Add(Func<bool> check)
        {
            EngineLoop.OnFrame -= Run; EngineLoop.OnFrame += Run;
            EngineLoop.OnReset -= Clear; EngineLoop.OnReset += Clear;
            checks.Add(check);
        }
        static void Clear() => checks.Clear();
        static void Run()
        {
            foreach (var c in checks.ToArray())
            {
                bool done;
                try { done = c(); } catch (Exception e) { Debug.LogException(e); done = true; }
                if (done) checks.Remove(c);
            }
        }
        // A task that finishes on the first frame where `ready` holds (or faults with what it throws).
        internal static UniTask Until(Func<bool> ready, CancellationToken token = default)
        {
            var p = new UniTaskPromise();
            Add(() =>
            {
                if (token.IsCancellationRequested) { p.Finish(new OperationCanceledException(token)); return true; }
                bool r;
                try { r = ready(); } catch (Exception e) { p.Finish(e); return true; }
                if (r) p.Finish();
                return r;
            });
            return new UniTask(p);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        internal readonly UniTaskPromise promise;
        internal UniTask(UniTaskPromise p) { promise = p; }

        public static UniTask CompletedTask => default;
        public UniTaskStatus Status => promise?.status ?? UniTaskStatus.Succeeded;
        public Awaiter GetAwaiter() => new Awaiter(promise);

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(value);
        public static UniTask FromException(Exception e) { var p = new UniTaskPromise(); p.Finish(e); return new UniTask(p); }
        public static UniTask FromCanceled(CancellationToken token = default) => FromException(new OperationCanceledException(token));

        public static UniTask Yield() { int f = Time.frameCount; return FrameRunner.Until(() => Time.frameCount > f); }
        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken token = default) { int f = Time.frameCount; return FrameRunner.Until(() => Time.frameCount > f, token); }
        public static UniTask NextFrame(CancellationToken token = default) => Yield(PlayerLoopTiming.Update, token);
        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            int f = Time.frameCount + Math.Max(1, delayFrameCount);
            return FrameRunner.Until(() => Time.frameCount >= f, cancellationToken);
        }
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken);
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Delay(delayTimeSpan, ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken);
        public static UniTask Delay(TimeSpan delayTimeSpan, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            float wait = (float)delayTimeSpan.TotalSeconds, passed = 0; int f = Time.frameCount;
            return FrameRunner.Until(() =>
            {
                if (Time.frameCount > f) passed += delayType == DelayType.DeltaTime ? Time.deltaTime : Time.unscaledDeltaTime;
                return passed >= wait;
            }, cancellationToken);
        }
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => predicate() ? CompletedTask : FrameRunner.Until(predicate, cancellationToken);
        public static UniTask WaitWhile(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => WaitUntil(() => !predicate(), timing, cancellationToken);

        public static UniTask WhenAll(params UniTask[] tasks) => WhenAll((IEnumerable<UniTask>)tasks);
        public static UniTask WhenAll(IEnumerable<UniTask> tasks)
        {
            var list = new List<UniTask>(tasks);
            return FrameRunner.Until(() =>
            {
                foreach (var t in list) if (t.promise != null && !t.promise.IsDone) return false;
                foreach (var t in list) t.promise?.Check();
                return true;
            });
        }
        public static async UniTask<T[]> WhenAll<T>(params UniTask<T>[] tasks)
        {
            var r = new T[tasks.Length];
            for (int i = 0; i < tasks.Length; i++) r[i] = await tasks[i];
            return r;
        }
        public static UniTask Create(Func<UniTask> factory) => factory();
        public static void Void(Func<UniTaskVoid> asyncAction) => asyncAction().Forget();

        // Runs the rest of an async method when the task is done, on the frame loop.
        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTaskPromise p;
            internal Awaiter(UniTaskPromise p) { this.p = p; }
            public bool IsCompleted => p == null || p.IsDone;
            public void GetResult() => p?.Check();
            public void OnCompleted(Action continuation) { if (p == null) continuation(); else p.OnCompleted(continuation); }
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        internal readonly UniTaskPromise<T> promise;
        readonly T value;
        internal UniTask(UniTaskPromise<T> p) { promise = p; value = default; }
        public UniTask(T result) { promise = null; value = result; }

        public UniTaskStatus Status => promise?.status ?? UniTaskStatus.Succeeded;
        public Awaiter GetAwaiter() => new Awaiter(this);
        public static implicit operator UniTask(UniTask<T> t) => new UniTask(t.promise);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask<T> t;
            internal Awaiter(UniTask<T> t) { this.t = t; }
            public bool IsCompleted => t.promise == null || t.promise.IsDone;
            public T GetResult() { if (t.promise == null) return t.value; t.promise.Check(); return t.promise.result; }
            public void OnCompleted(Action continuation) { if (t.promise == null) continuation(); else t.promise.OnCompleted(continuation); }
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public static class UniTaskExtensions
    {
        // Lets the task run on; an error it ends with is logged.
        public static void Forget(this UniTask task)
        {
            var p = task.promise;
            p?.OnCompleted(() => { if (p.status == UniTaskStatus.Faulted) Debug.LogException(p.error); });
        }
        public static void Forget<T>(this UniTask<T> task) => ((UniTask)task).Forget();

        public static UniTask<T>.Awaiter GetAwaiter<T>(this AsyncOperationHandle<T> handle) => handle.ToUniTask().GetAwaiter();
        public static UniTask<T> ToUniTask<T>(this AsyncOperationHandle<T> handle, IProgress<float> progress = null, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            var p = new UniTaskPromise<T>();
            handle.Completed += h =>
            {
                if (h.Status == AsyncOperationStatus.Succeeded) p.Finish(h.Result);
                else p.Finish(h.OperationException ?? new Exception("Addressables load failed"));
            };
            return new UniTask<T>(p);
        }
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation op) => op.ToUniTask().GetAwaiter();
        public static UniTask ToUniTask(this AsyncOperation op, IProgress<float> progress = null, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => op.isDone ? UniTask.CompletedTask : FrameRunner.Until(() => op.isDone, cancellationToken);
    }

    // Builders that let `async UniTask`, `async UniTask<T>` and `async UniTaskVoid` methods compile and run.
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

    public struct AsyncUniTaskMethodBuilder<T>
    {
        UniTaskPromise<T> p;
        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { p = new UniTaskPromise<T>() };
        public UniTask<T> Task => new UniTask<T>(p);
        public void Start<TSM>(ref TSM sm) where TSM : IAsyncStateMachine => sm.MoveNext();
        public void SetStateMachine(IAsyncStateMachine sm) { }
        public void SetResult(T result) => p.Finish(result);
        public void SetException(Exception e) => p.Finish(e);
        public void AwaitOnCompleted<TA, TSM>(ref TA a, ref TSM sm) where TA : INotifyCompletion where TSM : IAsyncStateMachine => a.OnCompleted(Builders.Resume(p, ref sm));
        public void AwaitUnsafeOnCompleted<TA, TSM>(ref TA a, ref TSM sm) where TA : ICriticalNotifyCompletion where TSM : IAsyncStateMachine => a.UnsafeOnCompleted(Builders.Resume(p, ref sm));
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        UniTaskPromise p;
        public static AsyncUniTaskVoidMethodBuilder Create() => new AsyncUniTaskVoidMethodBuilder { p = new UniTaskPromise() };
        public UniTaskVoid Task => default;
        public void Start<TSM>(ref TSM sm) where TSM : IAsyncStateMachine => sm.MoveNext();
        public void SetStateMachine(IAsyncStateMachine sm) { }
        public void SetResult() => p.Finish();
        public void SetException(Exception e) { p.Finish(e); if (!(e is OperationCanceledException)) Debug.LogException(e); }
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
