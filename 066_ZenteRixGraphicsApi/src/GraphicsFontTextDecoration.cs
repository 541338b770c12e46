/*
 * Text decorations as separate bits: Underline OR Strikethrough gives 0x3, and None is 0.
 */
namespace ZenteRix.Graphics.Api
{
    public enum GraphicsFontTextDecoration
    {
        None            = 0x0,
        Underline       = 0x1,
        Strikethrough   = 0x2
    }
}
