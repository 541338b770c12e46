/*
 * Stores and reads scatterplot placement data on a parameter controller's Model under fixed string
 * keys: the parameter index within a display set, the display-set index, a position value, and a
 * sessions count that is only read here. SetScatterplotDisplaySet and
 * SetScatterplotDisplaySetPosition write the values that GetIndexForFirstParameter and
 * IsDataCached later read.
 */
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot;

internal static class ScatterplotParameterControllerExtensions
{
    internal static int GetIndexForFirstParameter(this IReadOnlyList<IParameterController> parameterControllers, IParameterController parameterController)
    {
        // The default is the index of the first null slot, and 0 when there is none. For example,
        // [A, null, null] gives 1 and [A, B] gives 0. It is computed even when a stored index
        // exists.
        var defaultFirstParameterIndex = parameterControllers.Select((value, index) => new { value, index })
                                                             .Where(p => p.value is null)
                                                             .Select(p => p.index)
                                                             .FirstOrDefault();

        // A stored index always takes precedence over the computed default.
        if (!parameterController.Model.TryGetValue<int>("ScatterplotDisplaySetParameterIndex", out var storedIndex))
            return defaultFirstParameterIndex;

        return storedIndex;
    }

    internal static void SetScatterplotDisplaySet(this IParameterController controller, int parameterTargetIndex, int displayIndex)
    {
        controller.Model.SetValue("ScatterplotDisplaySetParameterIndex", parameterTargetIndex);
        controller.Model.SetValue("ScatterplotDisplaySetIndex", displayIndex);
    }

    internal static void SetScatterplotDisplaySetPosition(this IParameterController parameterController, int index)
    {
        parameterController.Model.SetValue("ScatterplotDisplaySetPosition",
                                           index);
    }

    /// <summary>
    /// True only when both SessionsCount and ScatterplotDisplaySetPosition are stored; the out
    /// values keep whatever TryGetValue produced even when false is returned.
    /// </summary>
    internal static bool IsDataCached(this IParameterController primaryParameter, out int previousSessionsCount, out int previousCacheValue)
    {
        var isPreviousSessionsCountCached = primaryParameter.Model.TryGetValue("SessionsCount", out previousSessionsCount);
        var isPreviousCacheValueCached = primaryParameter.Model.TryGetValue("ScatterplotDisplaySetPosition", out previousCacheValue);

        return isPreviousSessionsCountCached && isPreviousCacheValueCached;
    }
}
