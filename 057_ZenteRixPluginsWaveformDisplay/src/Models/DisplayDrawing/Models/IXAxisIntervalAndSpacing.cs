/*
 * Declares computed x-axis grid spacing and label formatting. CalculateDisplayXAxisInterval takes
 * the trace area width and the displayed timebase data. The getters expose grid intervals in
 * seconds and in generic units, both as decimals and as nano longs. The timebase validator can be
 * set but not read.
 */
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.Models
{
    internal interface IXAxisIntervalAndSpacing
    {
        short CursorTimebaseLabelNumOfDecimalPlaces { get; }
        long DisplayTimebaseInterval { get; }
        decimal GridIntervalInGenericXAxis { get; }
        decimal GridIntervalInSeconds { get; }
        bool GridIntervalIsValid { get; }
        long GridNanoIntervalInGenericXAxis { get; }
        long GridNanoIntervalInSeconds { get; }
        short GridTimebaseLabelNumOfDecimalPlaces { get; }
        bool InGenericXAxisMode { get; }
        long NumberOfTimebaseGridDivisions { get; }
        int TimebaseStringLength { get; }
        ITimebaseValidator TimebaseValidator { set; }

        void CalculateDisplayXAxisInterval(int traceAreaWidth, IDisplayedAxisAndParameterData timebaseData);
    }
}
