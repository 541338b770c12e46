/*
 * Two layout directions that StackedUniformGrid maps to one row or one column.
 */
namespace ZenteRix.Plugins.VideoDisplay.Helpers
{
    internal enum StackOrientation
    {
        Vertical,
        Horizontal
    }
}
