/*
 * Limit kinds numbered by position: Warning is 0, Critical is 1 and Display is 2.
 */
namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Limits
{
    public enum LimitType
    {
        Warning,
        Critical,
        Display
    }
}
