// Stand-in for SciChart.Charting.Model.DataSeries.IUniformXyDataSeries (SciChart WPF charts): a series of Y values at one X step apart.
using System.Collections.Generic;

namespace SciChart.Charting.Model.DataSeries
{
    public interface IUniformXyDataSeries<T> : IDataSeries
    {
        /// <summary>
        /// Removes every point; with trimCapacity false the room of the points stays for the next append.
        /// </summary>
        void Clear(bool trimCapacity);

        void Append(IEnumerable<T> yValues);
    }
}
