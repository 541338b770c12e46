/*
 * Holds fixed layout values, resource strings and measured text widths for waveform drawing. The
 * const and static readonly members never change after type initialisation. The twelve x-axis
 * width properties and the lap-marker width start at zero and are filled only when Update is
 * called with a measurement context and fonts. Update must therefore run again whenever the font
 * changes for these widths to stay correct.
 */
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Properties;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class GraphicsConstants : IGraphicsConstants
    {
        public const int TextXOffsetCursorValue = 1;
        public const int TextXOffsetSessionStatusReferenceCsor = 330;
        public const int TextXOffsetSessionStatusWhenReferenceCursorAlsoVisible = 470;
        public const short MinimumNumberOfDecimalPlaces = 3;
        public const long BaseRoundingDivider = 100000; // Round to the nearest tenth of a millisecond, i.e. 100 microseconds or 0.0001
        public const long IntervalHelperMillisecondsDividedByTen = 100000;
        public const long IntervalHelperSecondsDividedByHundred = 10000000;
        public const long IntervalHelperSecondsDividedByTen = 100000000;

        public const int TextPaddingAdditionalPaddingBetweenDistanceStrings = 20; // Min Gap between Time Values Text
        public const int TextPaddingBetweenStringsMinimum = 20; // We no longer draw the Time Value and this is used to calculate horizontal Cursor values, an extra 20px to account for font non-mono-spaced font at high frequencies

        public const int TextMinimumXOffsetToNextLapMarker = 40;
        public const int GridIntervalTextXPositionOffset = 225;
        public const int GridLapMarkerTextLeftPadding = 6; // 4 is too close.  No more than one blank space for padding

        public const int EventMarkersVerticalSpacing = 12;
        public const int EventMarkersVerticalSpacingForPrinting = 36;
        public const int EventMarkerMiddleAxisOffset = 5;
        public const int EventMarkerWidthAndHeight = 8;
        public const int TimebaseIntervalMarkerSpacing = 2;

        public const int DebugTextXPositionOffset = 950;

        public const int YScaleTickSize = 4;
        public const int YScaleTickGap = 1;
        public const int YScaleSpacing = 3;

        public const int ParameterHandleSize = 6;
        /// <summary>
        /// Derived at compile time: 6 / 2 = 3.
        /// </summary>
        public const int ParameterHandleHalfSize = ParameterHandleSize / 2;
        /// <summary>
        /// These mouse hit sizes, 8 high and 9 wide, are the same dimensions GradientCursor uses
        /// for its handle rectangles.
        /// </summary>
        public const int ParameterHandleSizeForMouseHeight = 8;

        public const int ParameterHandleSizeForMouseWidth = 9;

        /// <summary>
        /// Static readonly, so each string is read from Resources once, when the type is first
        /// initialised, and is not refreshed afterwards.
        /// </summary>
        public static readonly string CursorTextCursor = Resources.CursorTextCursorWithPadding;
        public static readonly string ReferenceCursorDeltaString = Resources.DisplayTextReferenceDeltaWithPadding;
        public static readonly string ReferenceCursorStartString = Resources.DisplayTextReferenceWithPadding;
        public static readonly string SessionStatusLivePausedText = Resources.SessionStatusLivePausedText;
        public static readonly string SessionStatusLiveText = Resources.SessionStatusLiveText;

        public static readonly ZenteRix.Api.Core.AtlasColor ShadingColour = new (64, 128, 128, 128);

        /// <summary>
        /// Has a private setter and stays zero until Update has run.
        /// </summary>
        public int TimebaseStringLengthLapMarker { get; private set; }

        public int XAxisStringLengthDistanceFiveDecimalPlaces { get; private set; }
        public int XAxisStringLengthDistanceFourDecimalPlaces { get; private set; }
        public int XAxisStringLengthDistanceNoDecimalPlaces { get; private set; }
        public int XAxisStringLengthDistanceOneDecimalPlace { get; private set; }
        public int XAxisStringLengthDistanceThreeDecimalPlaces { get; private set; }
        public int XAxisStringLengthDistanceTwoDecimalPlaces { get; private set; }
        public int XAxisStringLengthTimeFiveDecimalPlaces { get; private set; }
        public int XAxisStringLengthTimeFourDecimalPlaces { get; private set; }
        public int XAxisStringLengthTimeNoDecimalPlaces { get; private set; }
        public int XAxisStringLengthTimeOneDecimalPlace { get; private set; }
        public int XAxisStringLengthTimeThreeDecimalPlaces { get; private set; }
        public int XAxisStringLengthTimeTwoDecimalPlaces { get; private set; }

        /// <summary>
        /// Measures fixed sample strings made of zeros for each count of decimal places, so the
        /// widths reflect the font's own glyph sizes. Only the regular font is passed to
        /// MeasureText, and only each result's Width is kept.
        /// </summary>
        public void Update(IGraphicsMeasurement graphicsMeasurement, IGraphicsFont font, IGraphicsFont fontBold)
        {
            // The time samples grow by one digit per decimal place, from none to five, after a
            // two-digit, colon-separated base.
            XAxisStringLengthTimeNoDecimalPlaces = font.MeasureText(graphicsMeasurement, "00:00:00").Width;
            XAxisStringLengthTimeOneDecimalPlace = font.MeasureText(graphicsMeasurement, "00:00:00.0").Width;
            XAxisStringLengthTimeTwoDecimalPlaces = font.MeasureText(graphicsMeasurement, "00:00:00.00").Width;
            XAxisStringLengthTimeThreeDecimalPlaces = font.MeasureText(graphicsMeasurement, "00:00:00.000").Width;
            XAxisStringLengthTimeFourDecimalPlaces = font.MeasureText(graphicsMeasurement, "00:00:00.0000").Width;
            XAxisStringLengthTimeFiveDecimalPlaces = font.MeasureText(graphicsMeasurement, "00:00:00.00000").Width;
            // The distance samples follow the same pattern from a five-digit base.
            XAxisStringLengthDistanceNoDecimalPlaces = font.MeasureText(graphicsMeasurement, "00000").Width;
            XAxisStringLengthDistanceOneDecimalPlace = font.MeasureText(graphicsMeasurement, "00000.0").Width;
            XAxisStringLengthDistanceTwoDecimalPlaces = font.MeasureText(graphicsMeasurement, "00000.00").Width;
            XAxisStringLengthDistanceThreeDecimalPlaces = font.MeasureText(graphicsMeasurement, "00000.000").Width;
            XAxisStringLengthDistanceFourDecimalPlaces = font.MeasureText(graphicsMeasurement, "00000.0000").Width;
            XAxisStringLengthDistanceFiveDecimalPlaces = font.MeasureText(graphicsMeasurement, "00000.00000").Width;
            // This is the width of a lap label with a three-digit number.
            TimebaseStringLengthLapMarker = font.MeasureText(graphicsMeasurement, "Lap 000").Width;
        }
    }
}
