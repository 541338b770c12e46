/*
 * Provides a non-reentrant lock built on one int changed through Interlocked, plus two disposable
 * structs that take it. TryLock makes a single attempt and records whether it succeeded;
 * WaitForLock keeps retrying, sleeping between attempts, until it holds the lock. Each struct
 * releases on Dispose only while it holds the lock, so both are meant to be used in using blocks.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

#pragma warning disable S3546

namespace ZenteRix.Graphics.Renderer
{
    internal static partial class Interlock
    {
        public static ILock CreateLock()
        {
            // Both structs cast the ILock back to this class, so they accept only handles created
            // here.
            return new Lock();
        }

        public struct TryLock : IDisposable
        {
            private readonly Lock interlockLock;

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public TryLock(ILock interlockLock)
            {
                this.interlockLock = (Lock)interlockLock;
                // A single compare-and-swap attempt; when it fails, IsLocked stays false and
                // Dispose leaves the lock alone.
                IsLocked = this.interlockLock.InternalTryLock();
            }

            public bool IsLocked { get; private set; }

            public void Dispose()
            {
                if (IsLocked)
                {
                    interlockLock.InternalUnLock();
                    IsLocked = false;
                }
            }
        }

        public struct WaitForLock : IDisposable
        {
            private readonly Lock interlockLock;

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public WaitForLock(ILock interlockLock)
            {
                this.interlockLock = (Lock)interlockLock;
                // Blocks with no timeout; a thread that already holds the lock and waits on it
                // again never returns.
                this.interlockLock.InternalWaitForLock();
                IsLocked = true;
            }

            public bool IsLocked { get; private set; }

            public void Dispose()
            {
                if (IsLocked)
                {
                    interlockLock.InternalUnLock();
                    IsLocked = false;
                }
            }
        }

        private sealed class Lock : ILock
        {
            private const int Unlocked = 0;
            private const int Locked = 1;
            private int interlock;

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public bool InternalTryLock()
            {
                // Succeeds only when the value was 0, atomically moving it to 1.
                return Interlocked.CompareExchange(ref interlock, Locked, Unlocked) == Unlocked;
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void InternalUnLock()
            {
                // Unconditional; it does not check that the caller holds the lock.
                Interlocked.Exchange(ref interlock, Unlocked);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void InternalWaitForLock()
            {
                while (!InternalTryLock())
                {
                    // Sleeping gives the processor to the holder between attempts instead of
                    // busy-spinning.
                    Thread.Sleep(1);
                }
            }
        }
    }
}
