// Stand-in for SciChart.Charting3D.Model.XyzDataSeries3D<T> (SciChart WPF 3D charts): points of a 3D scatter series.
using System.Collections.Generic;

namespace SciChart.Charting3D.Model
{
    public class XyzDataSeries3D<T>
    {
        private readonly List<T> xValues = new List<T>();
        private readonly List<T> yValues = new List<T>();
        private readonly List<T> zValues = new List<T>();

        public IList<T> XValues => xValues;

        public IList<T> YValues => yValues;

        public IList<T> ZValues => zValues;

        public void Append(T x, T y, T z)
        {
            xValues.Add(x);
            yValues.Add(y);
            zValues.Add(z);
        }

        public void Clear()
        {
            xValues.Clear();
            yValues.Clear();
            zValues.Clear();
        }
    }
}
