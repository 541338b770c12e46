/*
 * Mouse buttons a surface reports, valued from Left 0 to XButton2 4.
 */
namespace ZenteRix.Graphics.Api
{
    public enum GraphicsMouseButton
    {
        Left,
        Middle,
        Right,
        XButton1,
        XButton2
    }
}
