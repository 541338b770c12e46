// DisplayLimits has all of the information Scatterplot needs to draw on the screen, after it takes the raw critical and warning limit values, which are in terms of SPV or raw parameters, and applies chart scaling and y-axis inversion internally.

using ZenteRix.Graphics.Api;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Limits
{
    internal struct DisplayLimits
    {
        public DisplayLimits(double min, double max)
        {
            DisplayMinimum = min;
            DisplayMaximum = max;
        }

        public double DisplayMaximum { get; }

        public double DisplayMinimum { get; }
    }
}

// DrawingLimit has all the information Scatterplot needs to draw on the canvas, without knowing of charting scales, and whether limits are raw parameter values or SPVs.
namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Limits
{
    internal struct DrawingLimit
    {
        public DrawingLimit(int x1, int y1, int x2, int y2, Api.Core.AtlasColor color, LimitType limitType)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
            Color = color;
            // Critical limits use the 4-on/5-off dash and every other limit type uses 2-on/7-off,
            // so warnings look sparser.
            LineStyle = limitType == LimitType.Critical ? LineStyle.Custom4On5Off : LineStyle.Custom2On7Off;
        }

        public int X1 { get; }

        public int Y1 { get; }

        public int X2 { get; }

        public int Y2 { get; }

        public LineStyle LineStyle { get; }

        public Api.Core.AtlasColor Color { get; }

        /// <summary>
        /// The width is fixed at 1 for every limit line.
        /// </summary>
        public int LineWidth { get { return 1; } }
    }
}
