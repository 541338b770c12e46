/*
 * Immutable holders for scatterplot points. One pairs a timestamp with float X and Y coordinates
 * and converts implicitly to the plugin's PointF. The other carries X and Y values as strings.
 */
using System;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot
{
    public class ScatterplotDataPoint
    {
        public ScatterplotDataPoint(Int64 timestamp, float xCoord, float yCoord)
        {
            this.Timestamp = timestamp;
            this.XCoord = xCoord;
            this.YCoord = yCoord;
        }

        public Int64 Timestamp { get; }

        public float XCoord { get; }

        public float YCoord { get; }

        /// <summary>
        /// The conversion drops Timestamp, so only the two coordinates reach the PointF.
        /// </summary>
        public static implicit operator Plugins.Scatterplot.Data.PointF(ScatterplotDataPoint scatterplotDataPoint)
        {
            return new Plugins.Scatterplot.Data.PointF((float)scatterplotDataPoint.XCoord, (float)scatterplotDataPoint.YCoord);
        }
    }

    public class ScatterplotDataPointValue
    {
        public ScatterplotDataPointValue(String xValue, String yValue)
        {
            this.XValue = xValue;
            this.YValue = yValue;
        }

        public String XValue { get; }

        public String YValue { get; }
    }
}
