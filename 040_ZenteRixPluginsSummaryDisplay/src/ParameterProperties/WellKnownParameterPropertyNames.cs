/*
 * String keys under which per-parameter property values are stored. The synchroniser reads
 * StatisticsToDisplay through this class, and the view model's nameof keys match the shading
 * names.
 */
namespace ZenteRix.Plugins.SummaryDisplay.ParameterProperties;

internal class WellKnownParameterPropertyNames
{
    internal const string ShowShading = "ShowShading";
    internal const string ShadingColorPrimary = "ShadingColorPrimary";
    internal const string ShadingColorSecondary = "ShadingColorSecondary";
    internal const string StatisticsToDisplay = "StatisticsToDisplay";
    internal const string EndOfStraightReferenceParameter = "EndOfStraightReferenceParameter";
    internal const string EndOfStraightStatisticsToDisplay = "EndOfStraightStatisticsToDisplay";
}
