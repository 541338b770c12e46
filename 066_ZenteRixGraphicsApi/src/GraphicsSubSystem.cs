/*
 * Rendering back-ends: Gdi is 0, so an unset value selects Gdi.
 */
namespace ZenteRix.Graphics.Api
{
    public enum GraphicsSubSystem
    {
        Gdi,
        BitmapDirect2D,
        GdiDirect2D,
        Null
    }
}
