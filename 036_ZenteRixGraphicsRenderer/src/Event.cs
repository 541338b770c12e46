using System.Runtime.CompilerServices;
using System.Threading;

namespace ZenteRix.Graphics.Renderer
{
    /// <summary>
    /// A set/reset flag that threads change atomically. A field of this type starts reset; the
    /// constructor can start it set.
    /// </summary>
    internal struct Event
    {
        private const int StateReset = 0;
        private const int StateSet = 1;

        private int state;

        public Event(bool isSet)
        {
            this.state = isSet ? StateSet : StateReset;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsSet() => Volatile.Read(ref this.state) == StateSet;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Set() => Interlocked.Exchange(ref this.state, StateSet);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Reset() => Interlocked.Exchange(ref this.state, StateReset);

        /// <summary>
        /// Sets the flag; true only for the caller that changed it from reset to set.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool SetAndReturnIfWasNotSet() => Interlocked.CompareExchange(ref this.state, StateSet, StateReset) == StateReset;

        /// <summary>
        /// Resets the flag; true only for the caller that changed it from set to reset.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool ResetAndReturnIfWasSet() => Interlocked.CompareExchange(ref this.state, StateReset, StateSet) == StateSet;
    }
}
