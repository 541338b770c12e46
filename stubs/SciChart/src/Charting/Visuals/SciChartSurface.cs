// Stand-in for SciChart.Charting.Visuals.SciChartSurface (SciChart WPF charts): the chart surface; the host registers its runtime licence key here.
using System.Windows.Controls;

namespace SciChart.Charting.Visuals
{
    public class SciChartSurface : Control
    {
        private static string runtimeLicenseKey;

        /// <summary>
        /// Keeps the key the application registers at start-up. Nothing is checked or unlocked by it.
        /// </summary>
        public static void SetRuntimeLicenseKey(string key)
        {
            runtimeLicenseKey = key;
        }
    }
}
