// Replacement for UnityAsync, which NuGet does not serve: await instructions checked once a frame
// inside Host.Frame, where their continuations run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityAsync
{
    public interface IAwaitInstruction
    {
        bool IsCompleted();
    }

    public static class Await
    {
        public static IAwaitInstruction Seconds(float seconds) => new Until(Time.time + seconds);

        private record Until(float time) : IAwaitInstruction
        {
            public bool IsCompleted() => Time.time >= time;
        }
    }

    public static class AwaitExtensions
    {
        // Throws OperationCanceledException once the token is cancelled.
        public static Awaiter ConfigureAwait(this IAwaitInstruction instruction, CancellationToken cancellationToken) =>
            new Awaiter(instruction, cancellationToken, null);

        // The continuation never runs once the owner is destroyed.
        public static Awaiter ConfigureAwait(this IAwaitInstruction instruction, Object owner) =>
            new Awaiter(instruction, default, owner);
    }

    public class Awaiter : INotifyCompletion
    {
        private static readonly List<Awaiter> pending = new List<Awaiter>();

        private readonly IAwaitInstruction instruction;
        private readonly CancellationToken cancellationToken;
        private readonly Object owner;
        private Action continuation;

        internal Awaiter(IAwaitInstruction instruction, CancellationToken cancellationToken, Object owner)
        {
            this.instruction = instruction;
            this.cancellationToken = cancellationToken;
            this.owner = owner;
        }

        public Awaiter GetAwaiter() => this;
        public bool IsCompleted => false;
        public void OnCompleted(Action continuation)
        {
            this.continuation = continuation;
            pending.Add(this);
        }
        public void GetResult() => cancellationToken.ThrowIfCancellationRequested();

        internal static void Update()
        {
            pending.RemoveAll(awaiter => awaiter.owner?.destroyed == true);
            foreach (var awaiter in pending.Where(a => a.cancellationToken.IsCancellationRequested || a.instruction.IsCompleted()).ToList())
            {
                pending.Remove(awaiter);
                awaiter.continuation();
            }
        }
    }
}
