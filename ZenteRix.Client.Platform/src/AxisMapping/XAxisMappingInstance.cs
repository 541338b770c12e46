using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Client.Platform.AxisMapping
{
    /// <summary>
    /// A mapping applied to a set: the mapping's input parameters are read from a composite session from its start
    /// (at the times of the first input's samples), mapped with the values offset to zero at the start, and the
    /// mapped values give the axis value at a time and the time of an axis value (interpolated between samples).
    /// </summary>
    public sealed class XAxisMappingInstance : IXAxisMappingInstance
    {
        private readonly IXAxisMapping mapping;
        private readonly ICompositeSessionContainerController compositeSessionContainerController;
        private readonly IPdaService pdaService;

        public XAxisMappingInstance(string mappingName, IXAxisMapping mapping, ICompositeSessionContainerController compositeSessionContainerController,
            IPdaService pdaService)
        {
            MappingName = mappingName;
            this.mapping = mapping;
            this.compositeSessionContainerController = compositeSessionContainerController;
            this.pdaService = pdaService;
            mapping.ConfigurationChanged += (sender, e) => MappingSetupComplete?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler MappingSetupComplete;

        public bool HasParameterInputs => mapping.ParameterInputs.Count > 0;

        public IGenericAxisAdapter GetAxis()
        {
            return new GenericAxisAdapter(this, compositeSessionContainerController);
        }

        public double GetLapXAxisStartValue(int lapIndex)
        {
            var primary = compositeSessionContainerController.PrimaryCompositeSession;
            return GetAbsoluteAxisValueIntoSessionAtTimestamp(primary, primary.Laps[lapIndex].StartTime);
        }

        public double GetValueFromRelativeMovement(ICompositeSessionController compositeSessionController, long time, long movement)
        {
            var output = Map(compositeSessionController, compositeSessionController.EndTime);
            return output == null ? double.NaN : ValueAt(output, time + movement) - ValueAt(output, time);
        }

        public string MappingName { get; }

        /// <summary>
        /// The units of the first input parameter in the set's primary composite session.
        /// </summary>
        public string DisplayUnits =>
            compositeSessionContainerController?.PrimaryCompositeSession?.GetParameterByIdentifier(mapping.ParameterInputs.FirstOrDefault()?.ParameterIdentifier)?.Units;

        public double GetAbsoluteAxisValueIntoSessionAtTimestamp(ICompositeSessionController compositeSessionController, long timestamp)
        {
            return Map(compositeSessionController, timestamp)?.EndValue ?? double.NaN;
        }

        public double GetAbsoluteAxisValueIntoSessionAtTimestamp(long timestamp)
        {
            var primary = compositeSessionContainerController?.PrimaryCompositeSession;
            return primary == null ? double.NaN : GetAbsoluteAxisValueIntoSessionAtTimestamp(primary, timestamp);
        }

        public long CalculateTimeFromAbsoluteValue(ICompositeSessionController compositeSessionController, double value)
        {
            var output = Map(compositeSessionController, compositeSessionController.EndTime);
            if (output == null || output.XValues.Length == 0 || value <= output.XValues[0])
            {
                return compositeSessionController.StartTime;
            }

            for (var i = 1; i < output.XValues.Length; i++)
            {
                if (output.XValues[i] >= value)
                {
                    var fraction = (value - output.XValues[i - 1]) / (output.XValues[i] - output.XValues[i - 1]);
                    return output.Timestamps[i - 1] + (long)(fraction * (output.Timestamps[i] - output.Timestamps[i - 1]));
                }
            }

            return compositeSessionController.EndTime;
        }

        /// <summary>
        /// The axis value at the time less the value at the start of its lap (the composite session's start outside its laps).
        /// </summary>
        public double GetValueIntoLapOf(ICompositeSessionController compositeSession, long time)
        {
            var output = Map(compositeSession, compositeSession.EndTime);
            return output == null ? double.NaN : ValueAt(output, time) - ValueAt(output, LapStartOf(compositeSession, time));
        }

        public double GetLapLength(ICompositeSessionController compositeSession, ILap lap)
        {
            var output = Map(compositeSession, compositeSession.EndTime);
            return output == null ? double.NaN : ValueAt(output, lap.EndTime ?? compositeSession.EndTime) - ValueAt(output, lap.StartTime);
        }

        /// <summary>
        /// From the start time, searching later (right) or earlier (left), the first sample time whose value into the start
        /// time's lap reaches the value; the composite session's end or start when none does.
        /// </summary>
        public long CalculateTimeFromValue(ICompositeSessionController compositeSession, long startTime, PanningDirection direction, double value)
        {
            var output = Map(compositeSession, compositeSession.EndTime);
            if (output == null || output.XValues.Length == 0)
            {
                return startTime;
            }

            var target = ValueAt(output, LapStartOf(compositeSession, startTime)) + value;
            if (direction == PanningDirection.Right)
            {
                for (var i = 0; i < output.Timestamps.Length; i++)
                {
                    if (output.Timestamps[i] >= startTime && output.XValues[i] >= target)
                    {
                        return output.Timestamps[i];
                    }
                }

                return compositeSession.EndTime;
            }

            for (var i = output.Timestamps.Length - 1; i >= 0; i--)
            {
                if (output.Timestamps[i] <= startTime && output.XValues[i] <= target)
                {
                    return output.Timestamps[i];
                }
            }

            return compositeSession.StartTime;
        }

        public long CalculateTimeFromValue(long startTime, PanningDirection direction, double value)
        {
            return CalculateTimeFromValue(compositeSessionContainerController.PrimaryCompositeSession, startTime, direction, value);
        }

        private static long LapStartOf(ICompositeSessionController compositeSession, long time)
        {
            return compositeSession.GetLapUnderPoint(time)?.StartTime ?? compositeSession.StartTime;
        }

        /// <summary>
        /// The mapped value of the last sample at or before the time (the first sample's before it).
        /// </summary>
        private static double ValueAt(XAxisMappingOutput output, long time)
        {
            if (output.XValues.Length == 0)
            {
                return double.NaN;
            }

            var i = 0;
            while (i + 1 < output.Timestamps.Length && output.Timestamps[i + 1] <= time)
            {
                i++;
            }

            return output.XValues[i];
        }

        private XAxisMappingOutput Map(ICompositeSessionController compositeSessionController, long endTime)
        {
            long[] timestamps = null;
            var aliasedSamples = new Dictionary<string, double[]>();
            foreach (var input in mapping.ParameterInputs)
            {
                var pda = pdaService.GetCompositePda(compositeSessionController.Key, input.ParameterIdentifier);
                if (pda == null)
                {
                    return null;
                }

                var values = pda.GetSamples(DerivedValueNotation.ValueNotation, compositeSessionController.StartTime, endTime);
                timestamps ??= values.Timestamp.Take(values.SampleCount).ToArray();
                aliasedSamples[input.Alias] = values.Data.Take(timestamps.Length).ToArray();
            }

            return timestamps == null ? null : mapping.Map(new XAxisMappingInput(timestamps, aliasedSamples, true, compositeSessionController.StartTime));
        }
    }
}
