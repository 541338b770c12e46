using System;

namespace ZenteRix.Api.Core.Signals
{
    /// <summary>
    /// Base of the signals sent through the <see cref="ISignalBus"/>; stamps each signal with the time it was created.
    /// </summary>
    public abstract class SignalBase : ISignal
    {
        protected SignalBase()
        {
            TimeStamp = DateTime.Now;
        }

        public DateTime TimeStamp { get; }

        /// <summary>
        /// The signal's kind: its type's identifier.
        /// </summary>
        public virtual Guid SignalId => GetType().GUID;
    }
}
