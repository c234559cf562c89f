// Small working replacement for UniTask (outside code that no registry here serves): only the members that the
// scripts call. Every continuation runs in the engine stand-in's frame loop, never on another thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly Promise _promise;

        internal UniTask(Promise promise) => _promise = promise;

        /// <summary>Resumes in the next frame.</summary>
        public static UniTask Yield()
        {
            var frame = Time.frameCount;
            return PlayerLoop.When(() => Time.frameCount > frame);
        }

        /// <summary>Resumes once that much game time has passed.</summary>
        public static UniTask Delay(TimeSpan delayTimeSpan)
        {
            var due = Time.time + (float)delayTimeSpan.TotalSeconds;
            return PlayerLoop.When(() => Time.time >= due - 0.0001f);
        }

        public Awaiter GetAwaiter() => new(_promise);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Promise _promise;

            internal Awaiter(Promise promise) => _promise = promise;

            public bool IsCompleted => _promise == null || _promise.Done;

            public void GetResult()
            {
                if (_promise?.Error != null) ExceptionDispatchInfo.Throw(_promise.Error);
            }

            public void OnCompleted(Action continuation) => _promise.Then(continuation);

            public void UnsafeOnCompleted(Action continuation) => _promise.Then(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget()
        {
        }
    }

    internal sealed class Promise
    {
        private Action _continuation;
        private IAsyncStateMachine _machine;

        internal bool Done { get; private set; }
        internal Exception Error { get; private set; }

        internal void SetResult()
        {
            Done = true;
            var continuation = _continuation;
            _continuation = null;
            continuation?.Invoke();
        }

        internal void SetException(Exception exception)
        {
            Error = exception;
            SetResult();
        }

        internal void Then(Action continuation)
        {
            if (Done) continuation();
            else _continuation += continuation;
        }

        /// <summary>The async method's state machine, boxed once at its first await.</summary>
        internal Action Resume<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            _machine ??= stateMachine;
            return _machine.MoveNext;
        }
    }

    /// <summary>Waits that resume when their condition holds, checked once a frame after Update.</summary>
    internal static class PlayerLoop
    {
        private static readonly List<(Func<bool> due, Promise promise)> _waiting = new();

        internal static UniTask When(Func<bool> due)
        {
            var promise = new Promise();
            _waiting.Add((due, promise));
            return new UniTask(promise);
        }

        internal static void Tick()
        {
            // Every wait is checked once a frame, after Update. UniTask lets Yield and Delay take
            // a PlayerLoopTiming, which these stubs do not accept.
            foreach (var wait in _waiting.ToList().Where(w => w.due()))
            {
                _waiting.Remove(wait);
                wait.promise.SetResult();
            }
        }

        internal static void Clear() => _waiting.Clear();
    }

    public struct AsyncUniTaskMethodBuilder
    {
        private Promise _promise;

        public static AsyncUniTaskMethodBuilder Create() => new() { _promise = new Promise() };

        public UniTask Task => new(_promise);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult() => _promise.SetResult();

        public void SetException(Exception exception) => _promise.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.OnCompleted(_promise.Resume(ref stateMachine));

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.UnsafeOnCompleted(_promise.Resume(ref stateMachine));
    }

    /// <summary>An exception that nothing awaits is logged.</summary>
    public struct AsyncUniTaskVoidMethodBuilder
    {
        private Promise _promise;

        public static AsyncUniTaskVoidMethodBuilder Create() => new() { _promise = new Promise() };

        public UniTaskVoid Task => default;

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult() => _promise.SetResult();

        public void SetException(Exception exception) => Debug.LogException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.OnCompleted(_promise.Resume(ref stateMachine));

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.UnsafeOnCompleted(_promise.Resume(ref stateMachine));
    }
}
