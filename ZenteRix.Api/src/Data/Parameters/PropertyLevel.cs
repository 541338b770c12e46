namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// Whether a parameter property is the source's or the display's own.
    /// </summary>
    public enum PropertyLevel
    {
        Source,
        Display,
        Reporting,
        Constrained,
        Selected,
        Advanced,
        Current,
        GlobalSetting,
        Configuration,
        Workbook,
        Parameter,

        /// <summary>
        /// The properties a display plug-in shows of its parameters.
        /// </summary>
        PluginDisplay,

        /// <summary>
        /// The properties the user edits.
        /// </summary>
        UserLevel,

        /// <summary>
        /// The properties the parameter has for the session.
        /// </summary>
        Session
    }
}
