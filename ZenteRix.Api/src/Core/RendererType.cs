namespace ZenteRix.Api.Core
{
    /// <summary>
    /// How the graphics of the displays are drawn.
    /// </summary>
    public enum RendererType
    {
        Bitmap,
        Direct2D,
        WindowsFormsBitmap,
        ImageSourceDirect3D,
        WindowsFormsDirect3D,
        WPFDrawingContext
    }
}
