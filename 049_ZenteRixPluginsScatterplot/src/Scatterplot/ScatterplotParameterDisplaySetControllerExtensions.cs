/*
 * Tests whether a display set can be plotted. It counts as configured when it has at least two
 * parameters, a non-empty composite session key, and occupied slots of exactly 0–1 or 0–2. It
 * counts as synchronised when it is configured and its first two controllers are also available.
 */
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using SELNEVO.Core;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot;

public static class ScatterplotParameterDisplaySetControllerExtensions
{
    public static bool HasParametersCorrectlyConfiguredForScatterplot(this IScatterplotDisplaySet displaySet)
    {
        if (displaySet.ParameterCount < 2)
            return false;

        if (displaySet.CompositeSessionKey == CompositeSessionKey.Empty)
            return false;

        // Bit i is set for each non-null slot i. [A, B, null] gives 0b011 and passes; [A, null, C]
        // gives 0b101 and fails, as does any filled fourth slot.
        var parameterBits = 0;
        for (var i = 0; i < displaySet.ParameterControllers.Count; i++)
        {
            if (displaySet.ParameterControllers[i] != null)
                parameterBits |= 1 << i;
        }

        return parameterBits == 0b0011 || parameterBits == 0b0111;
    }

    public static bool HasParametersCorrectlySynchronisedForScatterplot(this IScatterplotDisplaySet displaySet)
    {
        if (!displaySet.HasParametersCorrectlyConfiguredForScatterplot())
            return false;

        // The configured check already ensures slots 0 and 1 are non-null before IsAvailable is
        // read.
        return displaySet.ParameterControllers[0].IsAvailable && displaySet.ParameterControllers[1].IsAvailable;
    }
}
