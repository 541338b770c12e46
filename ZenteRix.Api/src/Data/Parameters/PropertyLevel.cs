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
        Parameter
    }
}
