// Stand-in for Cysharp UniTask (Cysharp.Threading.Tasks): awaitable tasks over .NET's own, whose
// WaitForSeconds counts the game time of the engine stand-in's frames.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming
    {
        Update
    }

    public readonly struct UniTask
    {
        private readonly Task task;

        private UniTask(Task task) => this.task = task;

        public ConfiguredTaskAwaitable.ConfiguredTaskAwaiter GetAwaiter() => task.ConfigureAwait(false).GetAwaiter();

        /// <summary>
        /// Completes once that much game time has passed in Update, or is cancelled by the token.
        /// </summary>
        public static UniTask WaitForSeconds(float duration, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            // This stub ignores ignoreTimeScale and delayTiming. In UniTask, they choose unscaled
            // time and the player-loop stage at which the delay is counted.
            var completion = new TaskCompletionSource();
            Engine.StartRoutine(null, Wait(Engine.time + duration - 1e-4, cancellationToken, completion));
            return new UniTask(completion.Task);
        }

        private static IEnumerator Wait(double end, CancellationToken cancellationToken, TaskCompletionSource completion)
        {
            while (Engine.time < end && !cancellationToken.IsCancellationRequested)
            {
                yield return null;
            }
            if (cancellationToken.IsCancellationRequested)
            {
                completion.SetCanceled(cancellationToken);
            }
            else
            {
                completion.SetResult();
            }
        }
    }

    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly Task<T> task;

        internal UniTask(Task<T> task) => this.task = task;

        public ConfiguredTaskAwaitable<T>.ConfiguredTaskAwaiter GetAwaiter() => task.ConfigureAwait(false).GetAwaiter();
    }

    public struct UniTaskMethodBuilder<T>
    {
        private AsyncTaskMethodBuilder<T> builder;

        public static UniTaskMethodBuilder<T> Create() => new() { builder = AsyncTaskMethodBuilder<T>.Create() };

        public UniTask<T> Task => new(builder.Task);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);

        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);

        public void SetResult(T result) => builder.SetResult(result);

        public void SetException(Exception exception) => builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
