// Stand-in for SciChart.Charting.ViewportManagers.IViewportManager (SciChart WPF charts): decides the ranges a chart surface shows.
namespace SciChart.Charting.ViewportManagers
{
    public interface IViewportManager
    {
    }
}
