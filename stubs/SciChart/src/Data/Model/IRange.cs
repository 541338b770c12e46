// Stand-in for SciChart.Data.Model.IRange (SciChart WPF charts): a range of values that an axis shows.
using System;

namespace SciChart.Data.Model
{
    public interface IRange
    {
        IComparable Min { get; set; }

        IComparable Max { get; set; }
    }
}
