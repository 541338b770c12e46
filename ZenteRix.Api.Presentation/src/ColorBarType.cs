namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// How a colour bar colours values: blended between its segments' values, or one colour a segment.
    /// </summary>
    public enum ColorBarType
    {
        Continuous,
        Discrete
    }
}
