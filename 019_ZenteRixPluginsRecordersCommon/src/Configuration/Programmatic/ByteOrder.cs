/*
 * Byte orders; the member names also key ByteOrderConversion's file-string lookup.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration.Programmatic
{
    public enum ByteOrder
    {
        MsbFirst,
        MsbLast,
        MsbUndefined
    }
}
