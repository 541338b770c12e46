// Stand-in for SciChart.Charting.Model.DataSeries.UniformDataDistributionArgs (SciChart WPF charts): how the points of a uniform data series are spread.
namespace SciChart.Charting.Model.DataSeries
{
    public sealed class UniformDataDistributionArgs<T>
    {
        public UniformDataDistributionArgs(bool isEvenlySpaced)
        {
            IsEvenlySpaced = isEvenlySpaced;
        }

        public bool IsEvenlySpaced { get; }
    }
}
