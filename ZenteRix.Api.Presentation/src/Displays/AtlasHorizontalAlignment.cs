namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// Where a display places its content across.
    /// </summary>
    public enum AtlasHorizontalAlignment
    {
        Left,
        Center,
        Right
    }
}
