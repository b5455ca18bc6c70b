// Stand-in for UniTask (Cysharp.Threading.Tasks): promise-backed UniTask and UniTask<T> with async method
// builders; Delay, DelayFrame, Yield and WaitUntil are driven by the stand-in's frames. Continuations run
// at once when the awaited work completes, as UniTask's do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Only seven timings exist here; UniTask also has the Last variants such as LastUpdate.
    /// </summary>
    public enum PlayerLoopTiming
    {
        Initialization,
        EarlyUpdate,
        FixedUpdate,
        PreUpdate,
        Update,
        PreLateUpdate,
        PostLateUpdate
    }

    public enum DelayType
    {
        DeltaTime,
        UnscaledDeltaTime,
        Realtime
    }

    public enum UniTaskStatus
    {
        Pending,
        Succeeded,
        Faulted,
        Canceled
    }

    internal class Promise
    {
        private List<Action> _continuations;
        private ExceptionDispatchInfo _error;
        internal UniTaskStatus status;
        internal Action moveNext;

        internal bool IsCompleted => status != UniTaskStatus.Pending;

        internal bool TrySetResult() => Finish(UniTaskStatus.Succeeded, null);

        internal bool TrySetException(Exception e) =>
            Finish(e is OperationCanceledException ? UniTaskStatus.Canceled : UniTaskStatus.Faulted, ExceptionDispatchInfo.Capture(e));

        internal bool TrySetCanceled(CancellationToken token = default) =>
            Finish(UniTaskStatus.Canceled, ExceptionDispatchInfo.Capture(new OperationCanceledException(token)));

        private bool Finish(UniTaskStatus result, ExceptionDispatchInfo error)
        {
            if (IsCompleted) return false;
            status = result;
            _error = error;
            var continuations = _continuations;
            _continuations = null;
            continuations?.ForEach(c => c());
            return true;
        }

        internal void OnCompleted(Action continuation)
        {
            if (IsCompleted) continuation();
            else (_continuations ??= new List<Action>()).Add(continuation);
        }

        internal void ThrowIfFailed() => _error?.Throw();

        internal Exception Error => _error?.SourceException;
    }

    internal sealed class Promise<T> : Promise
    {
        internal T result;

        internal bool TrySetResult(T value)
        {
            if (IsCompleted) return false;
            result = value;
            return TrySetResult();
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        /// <summary>
        /// Each UniTask here wraps a plain promise that can be awaited any number of times, whereas
        /// UniTask's own should be awaited only once.
        /// </summary>
        internal readonly Promise promise;

        internal UniTask(Promise promise) => this.promise = promise;

        public static UniTask CompletedTask => default;

        public UniTaskStatus Status => promise?.status ?? UniTaskStatus.Succeeded;

        public Awaiter GetAwaiter() => new Awaiter(promise);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Promise _promise;

            internal Awaiter(Promise promise) => _promise = promise;

            public bool IsCompleted => _promise == null || _promise.IsCompleted;

            public void GetResult() => _promise?.ThrowIfFailed();

            public void OnCompleted(Action continuation) => _promise.OnCompleted(continuation);

            public void UnsafeOnCompleted(Action continuation) => _promise.OnCompleted(continuation);
        }

        /// <summary>Completes when the check returns true in a frame's loop work; cancelled with the token.</summary>
        internal static UniTask Loop(Func<bool> done, CancellationToken token)
        {
            var promise = new Promise();
            if (token.IsCancellationRequested)
            {
                promise.TrySetCanceled(token);
                return new UniTask(promise);
            }
            // A cancellation from another thread (CancelAfter's timer) is seen by the next frame's check.
            var context = SynchronizationContext.Current;
            var registration = token.Register(() =>
            {
                if (SynchronizationContext.Current == context) promise.TrySetCanceled(token);
            });
            Frames.AddLoopItem(() =>
            {
                if (promise.IsCompleted) return false;
                bool finished;
                try { finished = done(); }
                catch (Exception e)
                {
                    registration.Dispose();
                    promise.TrySetException(e);
                    return false;
                }
                if (!finished && !token.IsCancellationRequested) return true;
                registration.Dispose();
                if (finished) promise.TrySetResult();
                else promise.TrySetCanceled(token);
                return false;
            });
            return new UniTask(promise);
        }

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale, delayTiming, cancellationToken);

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            Delay(delayTimeSpan, ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken);

        /// <summary>
        /// The delayTiming argument is ignored: every delay is checked in the same frame loop work,
        /// whereas UniTask checks at the chosen player-loop timing.
        /// </summary>
        public static UniTask Delay(TimeSpan delayTimeSpan, DelayType delayType,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            float seconds = (float)delayTimeSpan.TotalSeconds, elapsed = 0f;
            int startFrame = Time.frameCount;
            float startRealtime = Time.realtimeSinceStartup;
            return Loop(() =>
            {
                if (delayType == DelayType.Realtime) return Time.realtimeSinceStartup - startRealtime >= seconds;
                if (Time.frameCount == startFrame) return false;
                elapsed += delayType == DelayType.DeltaTime ? Time.deltaTime : Time.unscaledDeltaTime;
                return elapsed >= seconds;
            }, cancellationToken);
        }

        /// <summary>
        /// Its delayTiming is ignored as well.
        /// </summary>
        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default)
        {
            int passed = 0;
            return Loop(() => ++passed >= delayFrameCount, cancellationToken);
        }

        /// <summary>
        /// Returns a UniTask and ignores timing here; UniTask's Yield returns a YieldAwaitable and
        /// runs at that timing.
        /// </summary>
        public static UniTask Yield(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            Loop(() => true, cancellationToken);

        /// <summary>
        /// The timing argument is ignored here as well.
        /// </summary>
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default) => Loop(predicate, cancellationToken);

        /// <summary>
        /// The tasks are awaited in order, so a fault is thrown only after every earlier task has
        /// finished; UniTask's WhenAll faults as soon as any task faults.
        /// </summary>
        public static async UniTask WhenAll(IEnumerable<UniTask> tasks)
        {
            foreach (var task in tasks.ToArray()) await task;
        }

        public static UniTask WhenAll(params UniTask[] tasks) => WhenAll((IEnumerable<UniTask>)tasks);
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        internal readonly Promise<T> promise;

        internal UniTask(Promise<T> promise) => this.promise = promise;

        public UniTaskStatus Status => promise?.status ?? UniTaskStatus.Succeeded;

        public Awaiter GetAwaiter() => new Awaiter(this);

        public static implicit operator UniTask(UniTask<T> task) => new UniTask(task.promise);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTask<T> _task;

            internal Awaiter(UniTask<T> task) => _task = task;

            public bool IsCompleted => _task.promise.IsCompleted;

            public T GetResult()
            {
                _task.promise.ThrowIfFailed();
                return _task.promise.result;
            }

            public void OnCompleted(Action continuation) => _task.promise.OnCompleted(continuation);

            public void UnsafeOnCompleted(Action continuation) => _task.promise.OnCompleted(continuation);
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        private Promise _promise;

        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { _promise = new Promise() };

        public UniTask Task => new UniTask(_promise);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult() => _promise.TrySetResult();

        public void SetException(Exception exception) => _promise.TrySetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.OnCompleted(Builders.MoveNext(_promise, ref stateMachine));

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.UnsafeOnCompleted(Builders.MoveNext(_promise, ref stateMachine));
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private Promise<T> _promise;

        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { _promise = new Promise<T>() };

        public UniTask<T> Task => new UniTask<T>(_promise);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult(T result) => _promise.TrySetResult(result);

        public void SetException(Exception exception) => _promise.TrySetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.OnCompleted(Builders.MoveNext(_promise, ref stateMachine));

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.UnsafeOnCompleted(Builders.MoveNext(_promise, ref stateMachine));
    }

    internal static class Builders
    {
        /// <summary>Boxes the state machine once, on its first await that does not complete at once.</summary>
        internal static Action MoveNext<TStateMachine>(Promise promise, ref TStateMachine stateMachine)
            where TStateMachine : IAsyncStateMachine
        {
            if (promise.moveNext == null)
            {
                IAsyncStateMachine boxed = stateMachine;
                promise.moveNext = boxed.MoveNext;
            }
            return promise.moveNext;
        }
    }

    public static class UniTaskExtensions
    {
        /// <summary>Runs the task without awaiting it; a fault is logged, a cancellation is not.</summary>
        public static void Forget(this UniTask task)
        {
            var promise = task.promise;
            promise?.OnCompleted(() =>
            {
                if (promise.status == UniTaskStatus.Faulted) Debug.LogException(promise.Error);
            });
        }

        public static async UniTask<bool> SuppressCancellationThrow(this UniTask task)
        {
            try
            {
                await task;
                return false;
            }
            catch (OperationCanceledException)
            {
                return true;
            }
        }

        public static async UniTask Timeout(this UniTask task, TimeSpan timeout, DelayType delayType = DelayType.DeltaTime)
        {
            var promise = task.promise;
            if (promise == null || promise.IsCompleted)
            {
                await task;
                return;
            }
            var cts = new CancellationTokenSource();
            var delay = UniTask.Delay(timeout, delayType, PlayerLoopTiming.Update, cts.Token);
            await UniTask.Loop(() => promise.IsCompleted || delay.Status != UniTaskStatus.Pending, CancellationToken.None);
            cts.Cancel();
            if (!promise.IsCompleted) throw new TimeoutException("Exceed Timeout:" + timeout);
            await task;
        }

        public static UniTask AttachExternalCancellation(this UniTask task, CancellationToken cancellationToken)
        {
            var promise = new Promise();
            if (cancellationToken.IsCancellationRequested)
            {
                promise.TrySetCanceled(cancellationToken);
                return new UniTask(promise);
            }
            var registration = cancellationToken.Register(() => promise.TrySetCanceled(cancellationToken));
            var inner = task.GetAwaiter();
            void Pass()
            {
                registration.Dispose();
                try
                {
                    inner.GetResult();
                    promise.TrySetResult();
                }
                catch (Exception e)
                {
                    promise.TrySetException(e);
                }
            }
            if (inner.IsCompleted) Pass();
            else inner.OnCompleted(Pass);
            return new UniTask(promise);
        }
    }

    public static class UnityAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation operation) => operation.ToUniTask().GetAwaiter();

        public static UniTask ToUniTask(this AsyncOperation operation)
        {
            var promise = new Promise();
            operation.completed += _ => promise.TrySetResult();
            return new UniTask(promise);
        }

        public static CancellationToken GetCancellationTokenOnDestroy(this Component component)
        {
            if (component.destroyed) return new CancellationToken(true);
            component.destroyCancellation ??= new CancellationTokenSource();
            return component.destroyCancellation.Token;
        }
    }
}

namespace Cysharp.Threading.Tasks.Linq
{
    /// <summary>src/ imports this namespace and calls nothing in it.</summary>
    public static class UniTaskAsyncEnumerable
    {
    }
}
