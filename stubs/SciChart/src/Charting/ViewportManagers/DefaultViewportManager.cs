// Stand-in for SciChart.Charting.ViewportManagers.DefaultViewportManager (SciChart WPF charts): the viewport manager that leaves the axes' ranges as they are set.
namespace SciChart.Charting.ViewportManagers
{
    public class DefaultViewportManager : IViewportManager
    {
    }
}
