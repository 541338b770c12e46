namespace ZenteRix.Plugins.PCUDash.Interfaces
{
    /// <summary>
    /// Write-only settings pushed to the display by its host; the notify call tells it to reread
    /// the active capture file data.
    /// </summary>
    internal interface IPcuDashProperties
    {
        /// <summary>
        /// Whether the simulator allows the parameter to be added
        /// </summary>
        bool CanAddParameters { set; }

        /// <summary>
        /// Maximum number of parameters allowed by the simulator
        /// </summary>
        int MaximumParameters { set; }

        /// <summary>
        /// Used to signal that the selected file data has changed
        /// </summary>
        void NotifyActiveRawFileDataChanged();
    }
}
