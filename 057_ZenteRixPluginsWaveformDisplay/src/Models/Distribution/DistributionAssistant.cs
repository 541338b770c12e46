/*
 * Shares a vertical drawing range of 0 to 100 among parameters by writing each controller's
 * DistributionMinimum and DistributionMaximum in place. AutoDistribute gives each available
 * parameter set an equal band, working down from the top. Reset gives every available parameter
 * the full range. The three SetDistribution methods move the bottom, middle or top of the selected
 * parameters only. Null or unavailable sets and parameters are skipped.
 */
using ZenteRix.Api.Data.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Plugins.WaveformDisplay.Models.Distribution
{
    internal sealed class DistributionAssistant
    {
        internal static void AutoDistribute(IParameterSetProvider parameterSetProvider)
        {
            // Nothing changes when there is no provider or no primary parameter controller, which
            // also avoids dividing by zero below.
            if (parameterSetProvider?.AvailablePrimaryParameterControllers == null ||
                parameterSetProvider.AvailablePrimaryParameterControllers.Count == 0)
            {
                return;
            }

            var primaryParameterCount = parameterSetProvider.AvailablePrimaryParameterControllers.Count;
            var drawingTotalSize = 100d;
            // Band height depends on the number of primary controllers. With 3 of them each band
            // is 33.33, and because the stored values are truncated, the first set gets 66 to 100
            // and the second 33 to 66.
            var distributionSize = drawingTotalSize / primaryParameterCount;
            var distributionBottom = drawingTotalSize;

            var availableParameterSetControllers = parameterSetProvider.ParameterSetControllers.Where(psc => psc != null && psc.IsAvailable);
            foreach (var parameterSetController in availableParameterSetControllers)
            {
                var availableParameterController = parameterSetController.ParameterControllers.Where(pc => pc != null && pc.IsAvailable);
                foreach (var parameterController in availableParameterController)
                {
                    parameterController.DistributionMaximum = (int)distributionBottom;
                    parameterController.DistributionMinimum = (int)(distributionBottom - distributionSize);
                }

                // distributionBottom stays a double, so truncation happens only in the stored
                // values and does not build up from one set to the next.
                distributionBottom -= distributionSize;
            }
        }

        internal static void Reset(IParameterSetProvider parameterSetProvider)
        {
            var availableParameterControllers = GetAvailableParameterControllers(parameterSetProvider);
            foreach (var availableParameterController in availableParameterControllers)
            {
                availableParameterController.DistributionMaximum = 100;
                availableParameterController.DistributionMinimum = 0;
            }
        }

        internal static void SetDistributionBottom(IParameterSetProvider parameterSetProvider, int distributionBottom)
        {
            var availableSelectedParameterControllers = GetAvailableSelectedParameterControllers(parameterSetProvider);

            foreach (var availableSelectedParameterController in availableSelectedParameterControllers)
            {
                // The cap carries over from one controller to the next. A request of 50 applied to
                // maxima 60 and then 40 sets the minima to 50 and then 38.
                distributionBottom = Math.Min(distributionBottom, availableSelectedParameterController.DistributionMaximum - 2);
                availableSelectedParameterController.DistributionMinimum = distributionBottom;
            }
        }

        internal static void SetDistributionMiddle(IParameterSetProvider parameterSetProvider, int distributionMiddle)
        {
            var availableSelectedParameterControllers = GetAvailableSelectedParameterControllers(parameterSetProvider);

            foreach (var availableSelectedParameterController in availableSelectedParameterControllers)
            {
                // Minimum 20 and maximum 51 give a middle of 35.5. Moving the middle to 40 shifts
                // both ends by (int)4.5, which is 4, so the width is kept but the shift is
                // truncated toward zero.
                var currentDistributionMiddle = availableSelectedParameterController.DistributionMinimum +
                                                (availableSelectedParameterController.DistributionMaximum - availableSelectedParameterController.DistributionMinimum) / 2d;
                var diff = distributionMiddle - currentDistributionMiddle;
                availableSelectedParameterController.DistributionMaximum += (int)diff;
                availableSelectedParameterController.DistributionMinimum += (int)diff;
            }
        }

        internal static void SetDistributionTop(IParameterSetProvider parameterSetProvider, int distributionTop)
        {
            var availableSelectedParameterControllers = GetAvailableSelectedParameterControllers(parameterSetProvider);
            foreach (var availableSelectedParameterController in availableSelectedParameterControllers)
            {
                // Mirrors SetDistributionBottom: the top is raised to at least each minimum plus
                // 2, and the raised value carries over to the controllers that follow.
                distributionTop = Math.Max(distributionTop, availableSelectedParameterController.DistributionMinimum + 2);
                availableSelectedParameterController.DistributionMaximum = distributionTop;
            }
        }

        /// <summary>
        /// Get all the available parameter controllers on the plugin.
        /// </summary>
        private static IEnumerable<IParameterController> GetAvailableParameterControllers(IParameterSetProvider parameterSetProvider)
        {
            // A null provider or set list yields an empty sequence, so the callers loop over
            // nothing.
            if (parameterSetProvider?.ParameterSetControllers == null)
            {
                return Enumerable.Empty<IParameterController>();
            }

            // First get the list of parameter set controllers that are available, then flatten the parameter controllers to a list.
            // Only taking the available parameters.
            return parameterSetProvider
                   .ParameterSetControllers
                   .Where(psc => psc != null && psc.IsAvailable)
                   .SelectMany(psc => psc.ParameterControllers.Where(pc => pc != null && pc.IsAvailable));
        }

        /// <summary>
        /// Get all the selected and available parameter controllers on the plugin.
        /// </summary>
        private static IEnumerable<IParameterController> GetAvailableSelectedParameterControllers(IParameterSetProvider parameterSetProvider)
        {
            // The query is lazy, so selection and availability are read while the caller iterates,
            // not when this method returns.
            return GetAvailableParameterControllers(parameterSetProvider).Where(pc => pc.IsSelected);
        }
    }
}
