/*
 * Payload-free signal asking for colours to be updated; unlike the other signals this class is not
 * sealed.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal class UpdateColorsRequested : ISignal
    {
        public Guid SignalId => SignalIds.UpdateColorsRequestedId;
    }
}
