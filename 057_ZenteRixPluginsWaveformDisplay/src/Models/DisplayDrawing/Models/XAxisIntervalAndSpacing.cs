/*
 * Chooses the X-axis grid spacing for a trace area of a given width. It tries candidate intervals
 * from AxisIntervals in order and takes the first one whose labels fit across the width. The
 * graphics context decides which of two paths runs. Generic X-axis mode tests distance intervals
 * against TimebaseValidator's displayed range, and time mode tests time intervals against the
 * timebase data's start-to-end span. Each candidate also sets the decimal places used by the grid
 * and cursor labels. All results are published together through the private Update, with
 * GridIntervalIsValid false when no candidate fits.
 */
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis.Models;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.Models
{
    internal sealed class XAxisIntervalAndSpacing : IXAxisIntervalAndSpacing
    {
        private readonly IGraphicsContext graphicsContext;

        private readonly AxisIntervals axisIntervals = new AxisIntervals();

        public XAxisIntervalAndSpacing(IGraphicsContext graphicsContext)
        {
            this.graphicsContext = graphicsContext;
        }

        public short CursorTimebaseLabelNumOfDecimalPlaces { get; private set; }
        public long DisplayTimebaseInterval { get; private set; } // Nanoseconds between X-axis divisions
        public decimal GridIntervalInGenericXAxis { get; private set; } // Grid density based on generic X-axis
        public decimal GridIntervalInSeconds { get; private set; } // Grid density based on primary parameter
        public bool GridIntervalIsValid { get; private set; } // False if not enough space to add grid lines
        public long GridNanoIntervalInGenericXAxis { get; private set; } // Nano Grid density/interval based on generic X-axis
        public long GridNanoIntervalInSeconds { get; private set; } // Nano Grid density/interval  based on primary parameter

        public short GridTimebaseLabelNumOfDecimalPlaces { get; private set; }
        public bool InGenericXAxisMode { get; private set; }
        public long NumberOfTimebaseGridDivisions { get; private set; } // Number of X-axis divisions

        public int TimebaseStringLength { get; private set; } // Length of the X-axis labels

        /// <summary>
        /// Must be assigned before CalculateDisplayXAxisInterval runs in generic X-axis mode, which
        /// reads its displayed range; time mode does not use it.
        /// </summary>
        public ITimebaseValidator TimebaseValidator { private get; set; }

        public void CalculateDisplayXAxisInterval(int traceAreaWidth, IDisplayedAxisAndParameterData timebaseData)
        {
            // These start at zero, so a displayed range too small to search publishes zeros with
            // an invalid interval.
            var divisions = 0L;
            var gridIntervalInNs = 0L;
            var gridIntervalInSeconds = 0.0m;
            var gridIntervalInGenericXAxis = 0.0m;
            var gridNanoIntervalInGenericXAxis = 0L;
            short numberOfDecimalPlacesLabel = 0;
            short numberOfDecimalPlacesCursor = 0;
            var displayLabelWidth = 0;
            var intervalIsValid = false;

            var genericXAxisMode = graphicsContext.IsGenericXAxisMode;

            if (genericXAxisMode)
            {
                var displayedRange = TimebaseValidator.DisplayedRangeNanoValue;

                // A zero or negative range skips the search, so an empty display leaves every grid
                // value at zero.
                if (displayedRange > 0)
                {
                    // The loop stops at the first candidate that fits, so the order of the
                    // candidates decides the spacing. If none fits, the variables keep the last
                    // candidate's values and intervalIsValid stays false.
                    foreach (var timeInterval in axisIntervals.AllowedDistanceIntervals)
                    {
                        // Scales the interval by 1e9 into the nano units of the range; 0.5 becomes
                        // 500,000,000, and a range of 2,000,000,000 gives 4 divisions, since
                        // integer division drops any remainder.
                        var nanoSecondInterval = (long)(timeInterval * 1_000_000_000);
                        divisions = displayedRange / nanoSecondInterval;
                        gridNanoIntervalInGenericXAxis = nanoSecondInterval;
                        gridIntervalInGenericXAxis = timeInterval;

                        // Smaller intervals get more decimal places so that adjacent labels
                        // differ. The cursor label shows one place more than the grid labels,
                        // except at 10 and above, where both show none.
                        if (timeInterval <= 0.0001m)
                        {
                            numberOfDecimalPlacesLabel = 5;
                            displayLabelWidth = graphicsContext.Constants.XAxisStringLengthDistanceFiveDecimalPlaces;
                            numberOfDecimalPlacesCursor = 6;
                        }
                        else if (timeInterval <= 0.001m)
                        {
                            numberOfDecimalPlacesLabel = 4;
                            displayLabelWidth = graphicsContext.Constants.XAxisStringLengthDistanceFourDecimalPlaces;
                            numberOfDecimalPlacesCursor = 5;
                        }
                        else if (timeInterval <= 0.01m)
                        {
                            numberOfDecimalPlacesLabel = 3;
                            displayLabelWidth = graphicsContext.Constants.XAxisStringLengthDistanceThreeDecimalPlaces;
                            numberOfDecimalPlacesCursor = 4;
                        }
                        else if (timeInterval < 0.1m)
                        {
                            numberOfDecimalPlacesLabel = 2;
                            displayLabelWidth = graphicsContext.Constants.XAxisStringLengthDistanceTwoDecimalPlaces;
                            numberOfDecimalPlacesCursor = 3;
                        }
                        else if (timeInterval < 1)
                        {
                            numberOfDecimalPlacesLabel = 1;
                            displayLabelWidth = graphicsContext.Constants.XAxisStringLengthDistanceOneDecimalPlace;
                            numberOfDecimalPlacesCursor = 2;
                        }
                        else if (timeInterval < 10)
                        {
                            numberOfDecimalPlacesLabel = 0;
                            displayLabelWidth = graphicsContext.Constants.XAxisStringLengthDistanceNoDecimalPlaces;
                            numberOfDecimalPlacesCursor = 1;
                        }
                        else
                        {
                            numberOfDecimalPlacesLabel = 0;
                            displayLabelWidth = graphicsContext.Constants.XAxisStringLengthDistanceNoDecimalPlaces;
                            numberOfDecimalPlacesCursor = 0;
                        }

                        // Each division must fit its label plus 40 units of padding. With a
                        // 60-unit label that makes 100 per division, so 4 divisions fit only in a
                        // trace area wider than 400.
                        var totalLabelWidthForDisplay = displayLabelWidth + 20 + 20;
                        var divisionWidth = totalLabelWidthForDisplay * divisions;
                        // Requiring a positive width rejects an interval larger than the whole
                        // range, which gives zero divisions, and moves on to the next candidate.
                        if (divisionWidth > 0 && divisionWidth < traceAreaWidth)
                        {
                            intervalIsValid = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                var displayedRange = timebaseData.XAxisEndNanoValue - timebaseData.XAxisStartNanoValue;
                // Spans under 10,000 ns skip the search, leaving every grid value at zero and the
                // interval invalid.
                if (displayedRange >= 10_000d)
                {
                    foreach (var timeInterval in axisIntervals.AllowedTimeIntervals)
                    {
                        // 0.001 s becomes 1,000,000 ns, and a span of 1,000,000,000 ns then gives
                        // 1,000 divisions.
                        var nanoSecondInterval = timeInterval * 1_000_000_000;
                        divisions = (long)(displayedRange / nanoSecondInterval);
                        gridIntervalInNs = (long)nanoSecondInterval;
                        gridIntervalInSeconds = timeInterval;

                        // The first four bands compare nanoseconds, so 100,000 ns gets five label
                        // places and 1,000,000 ns gets four. From 100,000,000 ns upward the bands
                        // compare seconds instead.
                        if (gridIntervalInNs <= 100_000)
                        {
                            numberOfDecimalPlacesLabel = 5;
                            displayLabelWidth = graphicsContext.Constants.XAxisStringLengthTimeFiveDecimalPlaces;
                            numberOfDecimalPlacesCursor = 6;
                        }
                        else if (gridIntervalInNs <= 1_000_000)
                        {
                            numberOfDecimalPlacesLabel = 4;
                            displayLabelWidth = graphicsContext.Constants.XAxisStringLengthTimeFourDecimalPlaces;
                            numberOfDecimalPlacesCursor = 5;
                        }
                        else if (gridIntervalInNs <= 10_000_000)
                        {
                            numberOfDecimalPlacesLabel = 3;
                            displayLabelWidth = graphicsContext.Constants.XAxisStringLengthTimeThreeDecimalPlaces;
                            numberOfDecimalPlacesCursor = 4;
                        }
                        else if (gridIntervalInNs < 100_000_000)
                        {
                            numberOfDecimalPlacesLabel = 2;
                            displayLabelWidth = graphicsContext.Constants.XAxisStringLengthTimeTwoDecimalPlaces;
                            numberOfDecimalPlacesCursor = 3;
                        }
                        else if (timeInterval < 1)
                        {
                            numberOfDecimalPlacesLabel = 1;
                            displayLabelWidth = graphicsContext.Constants.XAxisStringLengthTimeOneDecimalPlace;
                            numberOfDecimalPlacesCursor = 2;
                        }
                        else if (timeInterval < 10)
                        {
                            numberOfDecimalPlacesLabel = 0;
                            displayLabelWidth = graphicsContext.Constants.XAxisStringLengthTimeNoDecimalPlaces;
                            numberOfDecimalPlacesCursor = 1;
                        }
                        else
                        {
                            numberOfDecimalPlacesLabel = 0;
                            displayLabelWidth = graphicsContext.Constants.XAxisStringLengthTimeNoDecimalPlaces;
                            numberOfDecimalPlacesCursor = 0;
                        }

                        // Time labels get 20 units of padding, half the generic-mode allowance, so
                        // more divisions fit at the same label width.
                        var totalLabelWidthForDisplay = displayLabelWidth + 20;
                        var divisionWidth = totalLabelWidthForDisplay * divisions;
                        if (divisionWidth > 0 && divisionWidth < traceAreaWidth)
                        {
                            intervalIsValid = true;
                            break;
                        }
                    }
                }
            }

            // DisplayTimebaseInterval comes unchanged from the timebase data in both modes; only
            // the grid values come from the search above.
            Update(timebaseData.XAxisNanoInterval,
                   divisions,
                   intervalIsValid,
                   gridIntervalInNs,
                   gridIntervalInSeconds,
                   gridIntervalInGenericXAxis,
                   gridNanoIntervalInGenericXAxis,
                   genericXAxisMode,
                   numberOfDecimalPlacesLabel,
                   numberOfDecimalPlacesCursor,
                   displayLabelWidth);
        }

        /// <summary>
        /// Sets every published property in one place so they all describe the same calculation.
        /// The fields of the path that did not run stay zero. GridNanoIntervalInSeconds receives
        /// the time-mode interval in nanoseconds.
        /// </summary>
        private void Update(long timebaseInterval,
                            long numGridDivisions,
                            bool intervalIsValid,
                            long gridIntervalNs,
                            decimal gridIntervalSec,
                            decimal gridIntervalInGenericXAxis,
                            long gridNanoIntervalInGenericXAxis,
                            bool inGenericXAxisMode,
                            short numDecimalPlacesAxisLabels,
                            short numDecimalPlacesCursorLabel,
                            int labelLength)
        {
            CursorTimebaseLabelNumOfDecimalPlaces = numDecimalPlacesCursorLabel;
            GridTimebaseLabelNumOfDecimalPlaces = numDecimalPlacesAxisLabels;

            GridNanoIntervalInGenericXAxis = gridNanoIntervalInGenericXAxis;
            GridIntervalInGenericXAxis = gridIntervalInGenericXAxis;
            NumberOfTimebaseGridDivisions = numGridDivisions;

            DisplayTimebaseInterval = timebaseInterval;
            GridNanoIntervalInSeconds = gridIntervalNs;
            GridIntervalInSeconds = gridIntervalSec;

            InGenericXAxisMode = inGenericXAxisMode;
            GridIntervalIsValid = intervalIsValid;
            TimebaseStringLength = labelLength;
        }
    }
}
