namespace ZenteRix.Plugins.Controls.CommonDisplayProperties
{
    /// <summary>
    /// The option lists of the display plug-ins' properties.
    /// </summary>
    public static class PluginDisplayPropertyOptions
    {
        /// <summary>
        /// What the countdown timer display shows: a countdown to a time of day, or the time of day shifted by an offset.
        /// </summary>
        public enum CountdownTimerMode
        {
            countdown,
            timerOfDay
        }

        /// <summary>
        /// Which laps a snapshot holds and how its times are given.
        /// </summary>
        public enum SnapshotExportType
        {
            Absolute,
            AllLapsInSnapshot,
            RelativeToApplication
        }

        /// <summary>
        /// The file format a snapshot is written in.
        /// </summary>
        public enum SnapshotFileFormat
        {
            Csv,
            Psv,
            Ssv,
            Text,
            Tsv,
            Xml,
            XML = Xml
        }

        /// <summary>
        /// Which grid lines the waveform draws: both directions (AllLines), one direction (Horizontal,
        /// Vertical), or lines placed by the display itself (Behind, Required, Scales), where Required
        /// and Scales also decide the alignment to the y scales.
        /// </summary>
        public enum GridDisplayMode
        {
            Behind,
            AllLines,
            Horizontal,
            Vertical,
            Required,
            Scales
        }

        /// <summary>
        /// Whether the selected parameter's trace is drawn in front of the others or behind them.
        /// </summary>
        public enum ParameterZOrder
        {
            Backmost,
            Front
        }

        /// <summary>
        /// The names under which the parameter and display properties of these options are kept.
        /// </summary>
        public const string StatisticsToDisplay = nameof(StatisticsToDisplay);

        public const string EndOfStraightStatisticsToDisplay = nameof(EndOfStraightStatisticsToDisplay);

        public const string ShowShading = nameof(ShowShading);

        public const string ShadingColorPrimary = nameof(ShadingColorPrimary);

        public const string ShadingColorSecondary = nameof(ShadingColorSecondary);
    }
}
