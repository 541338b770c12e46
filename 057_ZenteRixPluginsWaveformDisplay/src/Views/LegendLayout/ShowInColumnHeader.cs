namespace ZenteRix.Plugins.WaveformDisplay.Views.LegendLayout
{
    /// <summary>
    /// Whether the column header shows for a legend column; the view model decides unless forced.
    /// </summary>
    internal enum ShowInColumnHeader
    {
        /// <summary>
        /// ColumnHeader is controlled by viewmodel
        /// </summary>
        ControlledByViewModel,

        /// <summary>
        /// ColumnHeader is never shown even if the viewmodel shows it
        /// </summary>
        Never,

        /// <summary>
        /// ColumnHeader is always shown even if the viewmodel does not show it
        /// </summary>
        Always
    }
}
