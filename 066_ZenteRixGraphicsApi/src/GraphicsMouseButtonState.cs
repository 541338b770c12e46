/*
 * Button states: Released is 0, so a default value reads as Released.
 */
namespace ZenteRix.Graphics.Api
{
    public enum GraphicsMouseButtonState
    {
        Released,
        Pressed,
        Unknown,
        None
    }
}
