/*
 * String keys used by the scatterplot, each equal to its own member name; because they are const
 * fields, their text is compiled into each assembly that uses them.
 */
namespace ZenteRix.Plugins.Scatterplot
{
    /// <summary>
    /// Well known identifiers used by the scatterplot.
    /// </summary>
    public static class WellKnownScatterplotIdentifiers
    {
        public const string ScatterplotDisplaySetPosition = "ScatterplotDisplaySetPosition";
        public const string ScatterplotDisplaySetParameterIndex = "ScatterplotDisplaySetParameterIndex";
        public const string ScatterplotDisplaySetIndex = "ScatterplotDisplaySetIndex";
        public const string DisplaySetIndexWithZaxis = "DisplaySetIndexWithZaxis";
        public const string SessionsCount = "SessionsCount";
    }
}
