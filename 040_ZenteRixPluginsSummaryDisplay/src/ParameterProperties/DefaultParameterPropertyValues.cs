/*
 * Default values that the synchroniser and the view model fall back on: the shading colours as
 * HTML colour strings and the default statistics selection.
 */
using System.Drawing;

using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.SummaryDisplay.ParameterProperties;

internal class DefaultParameterPropertyValues
{
    internal static readonly string ShadingColourPrimary = ColorTranslator.ToHtml(Color.LimeGreen);
    internal static readonly string ShadingColourSecondary = ColorTranslator.ToHtml(Color.Maroon);
    internal const StatisticOption StatisticsToDisplay = StatisticOption.MinMaxMean;
}
