/*
 * Carries no data, so an InvalidateGraphics signal is recognised only by its InvalidateGraphicsId
 * Guid, and any one instance is interchangeable with another.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Signals
{
    internal sealed class InvalidateGraphics : ISignal
    {
        #region ISignal Members

        public Guid SignalId
        {
            get
            {
                return SignalIds.InvalidateGraphicsId;
            }
        }

        #endregion
    }
}
