/*
 * Signal carrying a new brush for the series with the given identifier; the brush reference is
 * stored as passed.
 */
using System;
using System.Windows.Media;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class SeriesColorChanged : ISignal
    {
        public SeriesColorChanged(Guid identifier, Brush brush)
        {
            Brush = brush;
            Identifier = identifier;
        }
        public Brush Brush { get; }
        public Guid Identifier { get; }
        public Guid SignalId => SignalIds.SeriesColorChangedId;
    }
}
