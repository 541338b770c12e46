/*
 * Holds one axis's data range, layout edges, tick and label arrays as settable state, and turns
 * screen positions into data values. The display border passed to the constructor supplies the
 * extent for the interpolation. Minimum maps to that extent's start and Maximum to its end. The
 * formatted methods wrap the raw conversions and format through the first entry of Parameters,
 * adding Units. Minimum, Maximum, Location and Parameters must be filled in before the conversions
 * give useful results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Plugins.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Axis
{
    [SuppressMessage("ReSharper", "UseDeconstruction", Justification = "* Whatevs *")]
    [SuppressMessage("Wide break in code apperance", "AV1107:The length of the statement continuated line exceeds the maximum.", Justification = "OMG, that's huge! Somebody stops us!!!")]
    public class ScatterplotAxis : IScatterplotAxis
    {
        private readonly IDisplayBorder border;
        private AtlasColor color;
        private AtlasColor textColor;

        /// <summary>
        /// The tick and label arrays start empty, so they can be iterated without null checks.
        /// LabelDisplaySetIdentifier, LabelTextBounds, LabelTextColor, LabelTextSize and Units stay
        /// null until a caller assigns them.
        /// </summary>
        public ScatterplotAxis(IDisplayBorder border)
        {
            this.border = border;
            InstanceIdentifier = Guid.NewGuid();
            Parameters = new List<IParameterController>();
            ScatterplotDisplaySetIds = new List<Guid>();
            TickLocation = new GraphicsPoint[0];
            TickOffset = new float[0];
            TickText = new string[0];
            TickTextExtents = new GraphicsSize[0];
            LabelTextPixelPosition = new GraphicsPoint[0];
            LabelTextPixelSize = new GraphicsSize[0];
            LabelText = new string[0];
            LabelTextRotation = new float[0];
        }

        public float Bottom { get; set; }
        /// <summary>
        /// Height is Top minus Bottom, so Top is expected above Bottom. For example, Left 0, Right
        /// 100, Bottom 10 and Top 60 give a rectangle at (0, 10) sized 100 by 50.
        /// </summary>
        public RectangleF Bounds => new RectangleF(Left, Bottom, Right - Left, Top - Bottom);

        public AtlasColor Color
        {
            get => color;
            set
            {
                color = value;
                textColor = value;
            }
        }

        public int Columns { get; set; }
        public int DisplayIndex { get; set; }

        /// <summary>
        /// Each axis gets a fresh Guid when constructed, and only this class can replace it.
        /// </summary>
        public Guid InstanceIdentifier { get; private set; }

        public Guid[] LabelDisplaySetIdentifier { get; set; } = null!;
        public string[] LabelText { get; set; }
        public RectangleF[] LabelTextBounds { get; set; } = null!;
        public AtlasColor[] LabelTextColor { get; set; } = null!;
        public GraphicsPoint[] LabelTextPixelPosition { get; set; }
        public GraphicsSize[] LabelTextPixelSize { get; set; }
        public float[] LabelTextRotation { get; set; }
        public PointF[] LabelTextSize { get; set; } = null!;
        public float Left { get; set; }
        public AxisLocation Location { get; set; }
        public double Maximum { get; set; }
        public double Minimum { get; set; }
        public IList<IParameterController> Parameters { get; set; }
        public GraphicsRectangle PixelBounds { get; set; }
        public float Right { get; set; }
        public int Rows { get; set; }
        public IList<Guid> ScatterplotDisplaySetIds { get; set; }
        public double Step { get; set; }

        public AtlasColor TextColor
        {
            get => textColor;
            set
            {
                textColor = value;
                color = value;
            }
        }

        public GraphicsPoint[] TickLocation { get; set; }
        public float[] TickOffset { get; set; }
        public string[] TickText { get; set; }
        public GraphicsSize[] TickTextExtents { get; set; }
        public float Top { get; set; }
        public string Units { get; set; } = null!;

        /// <summary>
        /// Converts through CoordToValue first, then formats with the first parameter controller.
        /// It returns false with an empty string if the coordinate is out of range or no parameter
        /// is attached.
        /// </summary>
        public bool CoordToFormattedValue(double coord, bool includeUnits, out string value)
        {
            value = string.Empty;
            if (!CoordToValue(coord, out var v))
            {
                return false;
            }

            var p = Parameters.FirstOrDefault();
            if (p == null)
            {
                value = string.Empty;
                return false;
            }

            // Units are concatenated directly after the formatted number, with no separator added.
            value = includeUnits ? p.FormatValue(v) + Units : p.FormatValue(v);
            return true;
        }

        /// <summary>
        /// Only horizontal border coordinates are used here, whatever Location is. The range
        /// ActualLeft to ActualRight is inclusive, so the two edges map exactly to Minimum and
        /// Maximum.
        /// </summary>
        public bool CoordToValue(double coord, out double value)
        {
            if (coord < border.ActualLeft || coord > border.ActualRight)
            {
                // A failed conversion leaves this sentinel in the out value, so callers should
                // check the return value rather than the number.
                value = long.MinValue;
                return false;
            }
            // The percentage is measured from ActualLeft. Example: coord 50 with ActualLeft 0 and
            // width 200 with Minimum 10 and Maximum 30 gives 25 percent and a value of 15.
            var where = (coord - border.ActualLeft) / border.ActualWidth * 100.0;
            value = ((Maximum - Minimum) * where / 100) + Minimum;
            return true;
        }

        /// <summary>
        /// Same flow as CoordToFormattedValue, but the conversion goes through PointToValue, so it
        /// also fails for axis locations other than Left and Bottom.
        /// </summary>
        public bool PointToFormattedValue(PointF point, bool includeUnits, out string value)
        {
            value = string.Empty;
            if (!PointToValue(point, out var v))
            {
                return false;
            }
            var p = Parameters.FirstOrDefault();
            if (p == null)
            {
                value = string.Empty;
                return false;
            }

            value = includeUnits ? p.FormatValue(v) + Units : p.FormatValue(v);
            return true;
        }

        public bool PointToValue(PointF point, out double value)
        {
            // Given a point, find the value equivalent.
            // Need a graph between 0 and 100.
            float x;
            // A Left axis measures Y upward from border.Bottom over border.Height. A Bottom axis
            // measures X from border.Left over border.Width. For example, with Y 30, Bottom 10 and
            // Height 40, x is 50, and a range of 0 to 200 gives 100.
            switch (Location)
            {
                case AxisLocation.Left:
                    x = (point.Y - border.Bottom) / border.Height * 100.0f;
                    break;
                case AxisLocation.Bottom:
                    x = (point.X - border.Left) / border.Width * 100.0f;
                    break;
                // Top, Right or any other location has no mapping, so the value becomes NaN and
                // the call fails.
                default:
                    value = double.NaN;
                    return false;
            }
            // Mapping looks like this x=0, y=Minimum and x=100, y=Maximum.
            // Find m and b.
            var m = Maximum - Minimum;
            var b = Minimum;
            // There is no range check here, so points beyond the border extrapolate past Minimum
            // or Maximum.
            value = m * x / 100 + b;
            return true;
        }
    }
}
