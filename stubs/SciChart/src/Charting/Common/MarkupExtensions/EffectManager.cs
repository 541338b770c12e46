// Stand-in for SciChart.Charting.Common.MarkupExtensions.EffectManager (SciChart WPF charts): the application-wide switch for the charts' drop shadows.
namespace SciChart.Charting.Common.MarkupExtensions
{
    public static class EffectManager
    {
        /// <summary>
        /// Whether charts draw drop shadows; the host turns them off at start-up.
        /// </summary>
        public static bool EnableDropShadows { get; set; } = true;
    }
}
