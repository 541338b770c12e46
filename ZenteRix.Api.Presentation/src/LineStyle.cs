namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// The pattern of a trace's line, a parameter property the user chooses.
    /// </summary>
    public enum LineStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot
    }
}
