namespace ZenteRix.Graphics.Api
{
    /// <summary>
    /// Cursor shapes the display can ask for, independent of the platform's own cursor types.
    /// </summary>
    public enum GraphicsCursor
    {
        AppStarting,
        Arrow,
        Cross,
        Hand,
        Help,
        IBeam,
        No,
        None,
        ScrollE,
        ScrollN,
        ScrollNE,
        ScrollNW,
        ScrollS,
        ScrollSE,
        ScrollSW,
        ScrollW,
        ScrollWE,
        SizeAll,
        SizeNESW,
        SizeNS,
        SizeNWSE,
        SizeWE,
        Swap,
        UpArrow,
        Wait,
        Zoom
    }
}
