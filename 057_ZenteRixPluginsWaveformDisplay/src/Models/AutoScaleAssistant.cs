using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;

namespace ZenteRix.Plugins.WaveformDisplay.Models
{
    /// <summary>
    /// Sets the display range (the y scale) of the parameters: to the values they show now, or back to the
    /// parameter's own range. With a selection only the selected parameters change.
    /// </summary>
    internal static class AutoScaleAssistant
    {
        /// <summary>
        /// Gives each parameter the smallest and largest value of its drawn samples as its display range; a
        /// parameter with no drawn value, or with one value only, keeps its range.
        /// </summary>
        internal static void AutoScale(IParameterSetProvider parameterSetProvider, IDisplayedAxisAndParameterData timebaseData, bool selectedOnly)
        {
            if (timebaseData == null || !timebaseData.DataIsValid)
            {
                return;
            }

            foreach (IParameterController parameterController in GetParameterControllers(parameterSetProvider, selectedOnly))
            {
                IParameterBoxedDataForDisplay boxedData = timebaseData.BoxedParameterData
                    .FirstOrDefault(b => b != null && b.InstanceIdentifier == parameterController.InstanceIdentifier);
                if (boxedData == null)
                {
                    continue;
                }

                double minimum = double.MaxValue;
                double maximum = double.MinValue;
                int count = Math.Min(boxedData.SampleCount, boxedData.BoxedArrayLength);
                for (int index = 0; index < count; index++)
                {
                    double sampleMinimum = boxedData.BoxedScaledMins[index];
                    double sampleMaximum = boxedData.BoxedScaledMaxs[index];
                    if (double.IsNaN(sampleMinimum) || double.IsNaN(sampleMaximum))
                    {
                        continue;
                    }

                    minimum = Math.Min(minimum, sampleMinimum);
                    maximum = Math.Max(maximum, sampleMaximum);
                }

                if (minimum >= maximum)
                {
                    continue;
                }

                parameterController.DisplayMinimum = minimum;
                parameterController.DisplayMaximum = maximum;
            }
        }

        /// <summary>
        /// Gives each parameter its own minimum and maximum as its display range.
        /// </summary>
        internal static void Reset(IParameterSetProvider parameterSetProvider, bool selectedOnly)
        {
            foreach (IParameterController parameterController in GetParameterControllers(parameterSetProvider, selectedOnly))
            {
                parameterController.DisplayMinimum = parameterController.Parameter.Minimum;
                parameterController.DisplayMaximum = parameterController.Parameter.Maximum;
            }
        }

        private static IEnumerable<IParameterController> GetParameterControllers(IParameterSetProvider parameterSetProvider, bool selectedOnly)
        {
            if (parameterSetProvider?.ParameterSetControllers == null)
            {
                return Enumerable.Empty<IParameterController>();
            }

            return parameterSetProvider.ParameterSetControllers
                .Where(psc => psc != null && psc.IsAvailable)
                .SelectMany(psc => psc.ParameterControllers.Where(pc => pc != null && pc.IsAvailable && (!selectedOnly || pc.IsSelected)))
                .ToList();
        }
    }
}
