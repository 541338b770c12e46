namespace ZenteRix.Plugins.WaveformDisplay.Models
{
    /// <summary>
    /// Sets the range the reference cursor statistics are computed over, from the trace alone up to
    /// the whole session.
    /// </summary>
    internal enum ReferenceCursorStatisticLevel
    {
        Own,
        Lap,
        Display,
        Session,

        /// <summary>
        /// The reference cursor is linked to no statistic level.
        /// </summary>
        None,
    }
}
