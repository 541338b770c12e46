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
    }
}
