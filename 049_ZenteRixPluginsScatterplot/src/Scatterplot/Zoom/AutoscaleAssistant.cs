/*
 * Fits each parameter's display range to the values in its data result. AutoscaleParameters locks
 * each parameter's data result, chooses the min/max-bucket scan or the plain sample scan by the
 * result's mode, and unlocks the result in a finally block. AutoscaleParameter scans one given
 * result. Both scans keep only entries flagged DataOld or Sample, leave the range untouched when
 * none qualify, and widen a single-valued range by one on each side. ResetAutoscaleOn instead
 * restores the parameter's configured minimum and maximum limits.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZenteRix.Api;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Api.Data.Parameters;
using SELNEVO.Core;


namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom
{
    public class AutoscaleAssistant : IAutoscaleAssistant
    {
        public void AutoscaleParameter(IParameterController parameter, IDataResultBase dataResult)
        {
            // A null result leaves the display range as it was.
            if (dataResult == null) return;

            Autoscale(dataResult, parameter);
        }

        public void AutoscaleParameters(IEnumerable<IParameterController> parameters)
        {
            foreach (var parameter in parameters)
            {
                var unlockedDataResult = parameter.GetDataResultLocked();
                // Null means there is no data result, so the parameter is skipped and nothing
                // needs unlocking.
                if (unlockedDataResult != null)
                {
                    try
                    {
                        if (unlockedDataResult.Result.DataResultMode == DataResultMode.MinMax)
                        {
                            AutoscaleMinMax(unlockedDataResult, parameter);
                        }
                        else
                        {
                            Autoscale(unlockedDataResult, parameter);
                        }
                    }
                    finally
                    {
                        // Runs even if a scan throws, so the lock taken above is released in every
                        // case.
                        unlockedDataResult.Unlock();
                    }
                }
            }
        }

        public void ResetAutoscaleOn(
            IEnumerable<IParameterController> parameters,
            IParameterSetProvider parameterSetProvider)
        {
            foreach (IParameterController parameter in parameters)
            {
                // Prefers the matching primary parameter from the provider, found by Identifier,
                // over the passed parameter's own limits.
                IParameterController foundParameter = parameterSetProvider.AvailablePrimaryParameterControllers.FirstOrDefault(p => p.Identifier == parameter.Identifier);
                // Skip when neither source has limits to copy.
                if ((foundParameter == null) && (parameter?.Parameter == null))
                {
                    continue;
                }

                parameter.DisplayMinimum = foundParameter != null ? foundParameter.Parameter.Minimum : parameter.Parameter.Minimum;
                parameter.DisplayMaximum = foundParameter != null ? foundParameter.Parameter.Maximum : parameter.Parameter.Maximum;
            }
        }

        unsafe private static void Autoscale(IDataResultBase dataResult, IParameterController parameter)
        {
            // Starting inverted lets the first qualifying sample set both bounds.
            double min = Double.MaxValue;
            double max = Double.MinValue;
            bool foundData = false;

            fixed (DataStatusType* status = dataResult.Result.DataStatus)
            fixed (double* data = dataResult.Result.Data)
            {
                // Only the first SampleCount entries are read, and the scan direction does not
                // change the result.
                for (int i = dataResult.Result.SampleCount - 1; i >= 0; i--)
                {
                    // An entry counts if either the DataOld flag or the Sample flag is set.
                    if ((status[i] & (DataStatusType.DataOld | DataStatusType.Sample)) != 0)
                    {
                        double temp = data[i];
                        min = temp < min ? temp : min;
                        max = temp > max ? temp : max;
                        foundData = true;
                    }
                }
            }

            // With no qualifying entry, the current display range is kept rather than overwritten
            // with the sentinel values.
            if (!foundData)
            {
                return;
            }

            // Equal min and max would give a zero-width axis. For example, if every value is 5,
            // the display range becomes 4 to 6.
            if (Math.Abs(min - max) < double.Epsilon) // this means there is one distinct data value
            {
                min--;
                max++;
            }

            parameter.DisplayMinimum = min;
            parameter.DisplayMaximum = max;
        }

        unsafe private static void AutoscaleMinMax(IDataResult dataResult, IParameterController parameter)
        {
            double min = Double.MaxValue;
            double max = Double.MinValue;
            bool foundData = false;

            fixed (DataStatusType* status = dataResult.Result.DataStatus)
            fixed (double* dataMin = dataResult.Result.DataMin)
            fixed (double* dataMax = dataResult.Result.DataMax)
            {
                for (int i = dataResult.Result.SampleCount - 1; i >= 0; i--)
                {
                    DataStatusType statusFlags = status[i];

                    // Sample is tested first, so an entry with both flags takes the midpoint path.
                    if (statusFlags.HasBitFlag(DataStatusType.Sample))
                    {
                        // Uses the value interpolated halfway between the entry's minimum and
                        // maximum. For example, 2 and 8 give 5, and only that point counts toward
                        // the range.
                        double averageValue = ExtendedMath.Lerp(dataMin[i], dataMax[i], 0.5);
                        min = averageValue < min ? averageValue : min;
                        max = averageValue > max ? averageValue : max;
                        foundData = true;
                    }
                    else if (statusFlags.HasBitFlag(DataStatusType.DataOld))
                    {
                        // Entries flagged only DataOld contribute their full minimum-to-maximum
                        // span.
                        min = dataMin[i] < min ? dataMin[i] : min;
                        max = dataMax[i] > max ? dataMax[i] : max;
                        foundData = true;
                    }
                }
            }

            if (!foundData)
            {
                return;
            }

            if (Math.Abs(min - max) < double.Epsilon) // this means there is one distinct data value
            {
                min--;
                max++;
            }

            parameter.DisplayMinimum = min;
            parameter.DisplayMaximum = max;
        }
    }
}
