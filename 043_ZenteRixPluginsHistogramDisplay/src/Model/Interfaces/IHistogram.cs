/*
 * One histogram per parameter: it exposes its bins, the bin width, the x range and its display
 * state. UpdateBinConfiguration sets the bin count, the display range and the x-axis mapping, and
 * Refresh then fills the bins from a sample data result and a session. Expect those bin settings
 * to be in place before a refresh.
 */
using System.Collections.Generic;
using System.Windows.Media;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.HistogramDisplay.Model.Interfaces
{
    internal interface IHistogram
    {
        IReadOnlyList<HistogramBin> Bins { get; }
        double BinWidth { get; }
        Color Color { get; set; }
        bool Enabled { get; set; }
        double MaxX { get; }
        double MinX { get; }
        int NumberOfBins { get; }
        IParameterController ParameterController { get; }
        IXAxisMappingInstance XAxisMappingInstance { get; }

        void Refresh(ISampleDataResult dataResult, ICompositeSessionController compositeSession, bool inGenericXAxisMode, Api.ISignalQueue signalQueue);
        void UpdateBinConfiguration(int binsCount, double displayMin, double displayMax, IXAxisMappingInstance xAxisMappingInstance);
    }
}
