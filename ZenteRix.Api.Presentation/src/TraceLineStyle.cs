namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// How a trace draws its samples: joined by lines, as points, dots, boxes or crosses, or boxes or crosses joined by
    /// lines.
    /// </summary>
    public enum TraceLineStyle
    {
        Line,
        Point,
        Dot,
        Box,
        Cross,
        BoxAndLine,
        CrossAndLine
    }
}
