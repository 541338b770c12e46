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
        private const int Reset_ = 0;
        private const int Set_ = 1;

        private int state;

        public Event(bool isSet)
        {
            this.state = isSet ? Set_ : Reset_;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsSet() => Volatile.Read(ref this.state) == Set_;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Set() => Interlocked.Exchange(ref this.state, Set_);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Reset() => Interlocked.Exchange(ref this.state, Reset_);

        /// <summary>
        /// Sets the flag; true only for the caller that changed it from reset to set.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool SetAndReturnIfWasNotSet() => Interlocked.CompareExchange(ref this.state, Set_, Reset_) == Reset_;

        /// <summary>
        /// Resets the flag; true only for the caller that changed it from set to reset.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool ResetAndReturnIfWasSet() => Interlocked.CompareExchange(ref this.state, Reset_, Set_) == Set_;
    }
}
