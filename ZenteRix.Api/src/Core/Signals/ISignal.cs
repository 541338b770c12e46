using System;

namespace ZenteRix.Api.Core.Signals
{
    /// <summary>
    /// A message that is sent through the <see cref="ISignalBus"/>; the type of the signal selects the
    /// subscribers that receive it.
    /// </summary>
    public interface ISignal
    {
        /// <summary>
        /// The kind of the signal, on which signal queues dispatch.
        /// </summary>
        Guid SignalId { get; }
    }
}
