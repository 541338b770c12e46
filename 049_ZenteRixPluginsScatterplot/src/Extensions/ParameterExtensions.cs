/*
 * Returns the third (Z) parameter controller of a scatterplot display set, only when it has
 * exactly three controllers.
 */
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Extensions;

internal static class ParameterExtensions
{
    private const int ZParameterIndex = 2;

    public static IParameterController? GetZParameterController(this IScatterplotDisplaySet displaySet)
    {
        // Any other count gives null: two controllers (X and Y only) or four both return null.
        if (displaySet.ParameterControllers.Count == 3)
        {
            return displaySet.ParameterControllers[ZParameterIndex];
        }

        return null;
    }
}
