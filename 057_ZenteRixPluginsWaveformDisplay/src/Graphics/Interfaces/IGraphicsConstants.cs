/*
 * Supplies string length figures for axis text: one for the timebase lap marker, and one for each
 * x-axis format. Those formats are distance or time, each with zero to five decimal places, which
 * makes twelve x-axis figures. Update receives a graphics measurement and the regular and bold
 * fonts to refresh them.
 */
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IGraphicsConstants
    {
        int TimebaseStringLengthLapMarker { get; }
        int XAxisStringLengthDistanceFiveDecimalPlaces { get; }
        int XAxisStringLengthDistanceFourDecimalPlaces { get; }
        int XAxisStringLengthDistanceNoDecimalPlaces { get; }
        int XAxisStringLengthDistanceOneDecimalPlace { get; }
        int XAxisStringLengthDistanceThreeDecimalPlaces { get; }
        int XAxisStringLengthDistanceTwoDecimalPlaces { get; }
        int XAxisStringLengthTimeFiveDecimalPlaces { get; }
        int XAxisStringLengthTimeFourDecimalPlaces { get; }
        int XAxisStringLengthTimeNoDecimalPlaces { get; }
        int XAxisStringLengthTimeOneDecimalPlace { get; }
        int XAxisStringLengthTimeThreeDecimalPlaces { get; }
        int XAxisStringLengthTimeTwoDecimalPlaces { get; }

        void Update(IGraphicsMeasurement graphicsMeasurement, IGraphicsFont font, IGraphicsFont fontBold);
    }
}
