// Stand-in for SciChart.Data.Model.DoubleRange (SciChart WPF charts): a range of doubles, as axes and data series use it.
using System;
using System.Globalization;

namespace SciChart.Data.Model
{
    public class DoubleRange : IRange
    {
        public DoubleRange()
        {
        }

        public DoubleRange(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; set; }

        public double Max { get; set; }

        /// <summary>
        /// The range's width: <see cref="Max"/> minus <see cref="Min"/>.
        /// </summary>
        public double Diff => Max - Min;

        IComparable IRange.Min
        {
            get => Min;
            set => Min = Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        IComparable IRange.Max
        {
            get => Max;
            set => Max = Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return $"{Min} .. {Max}";
        }
    }
}
