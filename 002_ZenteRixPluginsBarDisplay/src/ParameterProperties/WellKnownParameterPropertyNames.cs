/*
 * Holds the key under which a parameter stores its axis interval count.
 */
namespace ZenteRix.Plugins.BarDisplay.ParameterProperties
{
    internal class WellKnownParameterPropertyNames
    {
        internal const string NumberOfAxisIntervals="NumberOfAxisIntervals";
    }
}
