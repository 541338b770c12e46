namespace ZenteRix.Plugins.WaveformDisplay.Models.Legend
{
    /// <summary>
    /// This class stores indexes of the selected parameter and the associated parameter set
    /// </summary>
    internal class LegendSelectedItem
    {
        /// <summary>
        /// Index of the parameter set in the container
        /// </summary>
        internal int ParameterSetViewModelIndex { get; set; }

        /// <summary>
        /// Index of the legend parameter in the parameter set
        /// </summary>
        internal int ParameterIndex { get; set; }
    }
}
