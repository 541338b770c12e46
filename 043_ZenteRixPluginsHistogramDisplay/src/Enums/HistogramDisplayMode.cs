/*
 * Two ways of presenting histogram bins: spectral or cumulative.
 */
namespace ZenteRix.Plugins.HistogramDisplay.Enums
{
    internal enum HistogramDisplayMode
    {
        Spectral,
        Cumulative
    }
}
