/*
 * A signal naming the recorder whose offloadable sessions changed; all instances share one
 * SignalId, created once by the static field.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry.Models
{
    internal sealed class SessionsToOffloadUpdated : ISignal
    {
        public SessionsToOffloadUpdated(string recorderName) => RecorderName = recorderName;

        public string RecorderName { get; }
        public Guid SignalId => ID;

        private static readonly Guid ID = Guid.NewGuid();
    }
}
