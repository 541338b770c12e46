namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// Where a display places its content up and down.
    /// </summary>
    public enum AtlasVerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
