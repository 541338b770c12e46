/*
 * Two axis directions, where Horizontal is 0 and so is the default.
 */
namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Limits
{
    internal enum AxisOrientation
    {
        Horizontal,
        Vertical
    }
}
