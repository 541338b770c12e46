using System;
using System.Threading;

namespace ZenteRix.Api
{
    /// <summary>
    /// A re-entrancy guard: <see cref="Blocked"/> is true while a scope from <see cref="Enter"/> is open
    /// (scopes nest).
    /// </summary>
    public sealed class EntryBlocker
    {
        private int depth;

        public bool Blocked => Volatile.Read(ref depth) > 0;

        public IDisposable Enter()
        {
            Interlocked.Increment(ref depth);
            return new Scope(this);
        }

        private sealed class Scope : IDisposable
        {
            private EntryBlocker owner;

            public Scope(EntryBlocker owner)
            {
                this.owner = owner;
            }

            public void Dispose()
            {
                var blocker = Interlocked.Exchange(ref owner, null);
                if (blocker != null)
                {
                    Interlocked.Decrement(ref blocker.depth);
                }
            }
        }
    }
}
