/*
 * Fills in missing property values on a parameter controller's model with defaults and tidies up a
 * stored StatisticOption flag set. SyncDefaultValues is the entry point. It sets each shading
 * colour only where none is stored, then passes the same controller to SyncDefaultStatisticsValue.
 */
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Model;

namespace ZenteRix.Plugins.SummaryDisplay.ParameterProperties;

internal class DefaultParameterPropertySynchroniser
{
    internal static void SyncDefaultValues(IParameterController paramController)
    {
        // A null controller is ignored, so callers need no check of their own.
        if (paramController is null)
        {
            return;
        }

        // Only an absent value is replaced, so a colour the user already chose is kept; the key
        // text matches WellKnownParameterPropertyNames.ShadingColorPrimary.
        if (paramController.Model.GetValue<object>("ShadingColorPrimary") is null)
        {
            paramController.Model.SetValue<string>("ShadingColorPrimary", DefaultParameterPropertyValues.ShadingColourPrimary);
        }

        if (paramController.Model.GetValue<object>("ShadingColorSecondary") is null)
        {
            paramController.Model.SetValue<string>("ShadingColorSecondary", DefaultParameterPropertyValues.ShadingColourSecondary);
        }

        SyncDefaultStatisticsValue(paramController);
    }

    private static void SyncDefaultStatisticsValue(IParameterController paramController)
    {
        // Read as object so that a stored value of another type can be detected below, instead of
        // failing a typed read.
        object value = paramController.Model.GetValue<object>(WellKnownParameterPropertyNames.StatisticsToDisplay);
        if (value is null)
        {
            paramController.Model.SetValue<StatisticOption>(WellKnownParameterPropertyNames.StatisticsToDisplay, DefaultParameterPropertyValues.StatisticsToDisplay);
            return;
        }

        // A value that is not a StatisticOption is left exactly as stored.
        if (value is not StatisticOption)
        {
            return;
        }

        StatisticOption statisticToDisplay = (StatisticOption)value;

        // Exactly Mean on its own, not merely a set containing Mean, is replaced by the default
        // selection.
        if (statisticToDisplay.Equals(StatisticOption.Mean))
        {
            paramController.Model.SetValue<StatisticOption>(WellKnownParameterPropertyNames.StatisticsToDisplay, DefaultParameterPropertyValues.StatisticsToDisplay);
        }
        else
        {
            // Remove the Mean option
            if (statisticToDisplay.HasFlag(StatisticOption.Mean))
            {
                // XOR only clears the flag because HasFlag has just shown it is set; without that
                // check it would turn the flag on.
                statisticToDisplay ^= StatisticOption.Mean;
            }

            // Remove the slope intercept option
            if (statisticToDisplay.HasFlag(StatisticOption.SlopeIntercept))
            {
                // SlopeIntercept is dropped and, below, Slope stands in for it, so a selection of
                // SlopeIntercept alone becomes Slope alone.
                statisticToDisplay ^= StatisticOption.SlopeIntercept;

                // If the slope intercept option was enabled and the slope option was not enabled, enable the slope option
                if (!statisticToDisplay.HasFlag(StatisticOption.Slope))
                {
                    // XOR sets Slope here because the check above has just shown it is clear.
                    statisticToDisplay ^= StatisticOption.Slope;
                }
            }

            // Written back even when no flag changed.
            paramController.Model.SetValue<StatisticOption>(WellKnownParameterPropertyNames.StatisticsToDisplay, statisticToDisplay);
        }
    }
}
