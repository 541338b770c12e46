using System;
using System.Linq;
using System.Reflection;
using PRIDETIX.SqlRace.Domain.Functions.Processors;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Registers the built-in processors: each is called through its entry point in
    /// <see cref="ExecutionContextExtensionsForBuiltInProcessors"/>, which takes the execution
    /// context and the call site's processor slot first and, for most, the current timestamp last;
    /// the arguments between are the ones FDL code passes. Where an entry point has overloads, the
    /// registration describes the shortest, and a value may stand for a parameter identifier when an
    /// overload takes numbers in place of parameter identifiers.
    /// </summary>
    internal sealed class BuiltInProcessorsInitializer : IBuiltInProcessorsInitializer
    {
        /// <summary>
        /// Only a last parameter named exactly this marks a processor as needing the timestamp.
        /// Renaming that parameter in the extensions class silently changes the registration.
        /// </summary>
        private const string TimestampArgumentName = "timestamp";
        /// <summary>
        /// The execution context and the processor slot, which every entry point takes first and
        /// which FDL code does not pass.
        /// </summary>
        private const int ContextAndSlotArguments = 2;

        private readonly IProcessorRegistry processorRegistry;

        public BuiltInProcessorsInitializer(IProcessorRegistry processorRegistry)
        {
            this.processorRegistry = processorRegistry;
        }

        public void Initialize()
        {
            // The entry point is passed through nameof, so renaming a method breaks the build. Its
            // parameter names and types are read only at run time.
            Register(BuiltInProcessorUniqueIdentifiers.BiLinearInterpolate, typeof(BiLinearInterpolateProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.BiLinearInterpolate));
            Register(BuiltInProcessorUniqueIdentifiers.CurrentLapNumber, typeof(CurrentLapNumberProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.CurrentLapNumber));
            Register(BuiltInProcessorUniqueIdentifiers.DistanceIntoLap, typeof(DistanceIntoLapProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.DistanceIntoLap));
            Register(BuiltInProcessorUniqueIdentifiers.Derivative, typeof(DerivativeProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.Derivative));
            Register(BuiltInProcessorUniqueIdentifiers.DigitalFilter1, typeof(DigitalFilterProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.DigitalFilter1));
            Register(BuiltInProcessorUniqueIdentifiers.DigitalFilter2, typeof(DigitalFilterProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.DigitalFilter2));
            Register(BuiltInProcessorUniqueIdentifiers.DigitalFilter3, typeof(DigitalFilterProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.DigitalFilter3));
            // The low-pass key uses the entry point named Filter.
            Register(BuiltInProcessorUniqueIdentifiers.LowPassFilter, typeof(LowPassFilterProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.Filter));
            Register(BuiltInProcessorUniqueIdentifiers.HighPassFilter, typeof(HighPassFilterProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.HighPassFilter));
            Register(BuiltInProcessorUniqueIdentifiers.IndexBySample, typeof(IndexBySampleProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.IndexBySample));
            Register(BuiltInProcessorUniqueIdentifiers.IndexByTime, typeof(IndexByTimeProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.IndexByTime));
            Register(BuiltInProcessorUniqueIdentifiers.Integral, typeof(IntegralProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.Integral));
            Register(BuiltInProcessorUniqueIdentifiers.LapMax, typeof(LapMaxProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.LapMax));
            Register(BuiltInProcessorUniqueIdentifiers.LapMean, typeof(LapMeanProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.LapMean));
            Register(BuiltInProcessorUniqueIdentifiers.LapMin, typeof(LapMinProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.LapMin));
            Register(BuiltInProcessorUniqueIdentifiers.LapStdDev, typeof(LapStdDevProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.LapStdDev));
            Register(BuiltInProcessorUniqueIdentifiers.CumulativeLapMax, typeof(CumulativeLapMaxProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.CumulativeLapMax));
            Register(BuiltInProcessorUniqueIdentifiers.CumulativeLapMean, typeof(CumulativeLapMeanProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.CumulativeLapMean));
            Register(BuiltInProcessorUniqueIdentifiers.CumulativeLapMin, typeof(CumulativeLapMinProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.CumulativeLapMin));
            Register(BuiltInProcessorUniqueIdentifiers.CumulativeLapStdDev, typeof(CumulativeLapStdDevProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.CumulativeLapStdDev));
            Register(BuiltInProcessorUniqueIdentifiers.LapTime, typeof(LapTimeProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.LapTime));
            Register(BuiltInProcessorUniqueIdentifiers.UwLapMean, typeof(LapMeanProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.UwLapMean));
            Register(BuiltInProcessorUniqueIdentifiers.UwLapStdDev, typeof(LapStdDevProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.UwLapStdDev));
            Register(BuiltInProcessorUniqueIdentifiers.LinearInterpolate, typeof(LinearInterpolateProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.LinearInterpolate));
            Register(BuiltInProcessorUniqueIdentifiers.MedianFilter, typeof(MedianFilterProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.MedianFilter));
            Register(BuiltInProcessorUniqueIdentifiers.MedianFilter17, typeof(MedianFilterProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.MedianFilter17));
            Register(BuiltInProcessorUniqueIdentifiers.MedianFilter25, typeof(MedianFilterProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.MedianFilter25));
            Register(BuiltInProcessorUniqueIdentifiers.MedianFilter9, typeof(MedianFilterProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.MedianFilter9));
            Register(BuiltInProcessorUniqueIdentifiers.MovingAverage, typeof(MovingAverageProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.MovingAverage));
            Register(BuiltInProcessorUniqueIdentifiers.PhaseCompFilter, typeof(PhaseCompFilterProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.PhaseCompFilter));
            Register(BuiltInProcessorUniqueIdentifiers.SamplesMax, typeof(SamplesMaxProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.SamplesMax));
            Register(BuiltInProcessorUniqueIdentifiers.SamplesMin, typeof(SamplesMinProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.SamplesMin));
            Register(BuiltInProcessorUniqueIdentifiers.SamplesPerSec, typeof(SamplesPerSecondProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.SamplesPerSec));
            Register(BuiltInProcessorUniqueIdentifiers.SessionMax, typeof(SessionMaxProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.SessionMax));
            Register(BuiltInProcessorUniqueIdentifiers.SessionMean, typeof(SessionMeanProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.SessionMean));
            Register(BuiltInProcessorUniqueIdentifiers.SessionMin, typeof(SessionMinProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.SessionMin));
            Register(BuiltInProcessorUniqueIdentifiers.SessionStdDev, typeof(SessionStdDevProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.SessionStdDev));
            Register(BuiltInProcessorUniqueIdentifiers.UwSessionMean, typeof(SessionMeanProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.UwSessionMean));
            Register(BuiltInProcessorUniqueIdentifiers.UwSessionStdDev, typeof(SessionStdDevProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.UwSessionStdDev));
            Register(BuiltInProcessorUniqueIdentifiers.SetEvent, typeof(SetEventProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.SetEvent));
            Register(BuiltInProcessorUniqueIdentifiers.SetLap, typeof(SetLapProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.SetLap));
            Register(BuiltInProcessorUniqueIdentifiers.TimeOfDay, typeof(TimeOfDayProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.TimeOfDay));
            Register(BuiltInProcessorUniqueIdentifiers.WriteToLog, typeof(WriteToLogProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.WriteToLog));
            // LapBestFit and the linear-regression keys all use LapBestFitProcessor, each through
            // a different entry point.
            Register(BuiltInProcessorUniqueIdentifiers.LapBestFit, typeof(LapBestFitProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.LapBestFit));
            Register(BuiltInProcessorUniqueIdentifiers.LinearRegressionSlope, typeof(LapBestFitProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.LinearRegressionSlope));
            Register(BuiltInProcessorUniqueIdentifiers.LinearRegressionOffset, typeof(LapBestFitProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.LinearRegressionOffset));
            Register(BuiltInProcessorUniqueIdentifiers.LinearRegressionOffset, typeof(LapBestFitProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.LinearRegressionR2));
            Register(BuiltInProcessorUniqueIdentifiers.IsInError, typeof(IsInErrorProcessor), nameof(ExecutionContextExtensionsForBuiltInProcessors.IsInError));
        }

        private void Register(Guid uniqueId, Type processorType, string entryPoint)
        {
            // Overloads are found by name through reflection. If no public static method has that
            // name, First below throws InvalidOperationException.
            var overloads = typeof(ExecutionContextExtensionsForBuiltInProcessors).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.Name == entryPoint)
                .ToList();
            // The registration describes the shortest overload. Among overloads of equal length,
            // the first one reflection returns wins, and reflection does not fix that order.
            var parameters = overloads.OrderBy(m => m.GetParameters().Length).First().GetParameters();
            var requiresTimestamp = parameters.Last().Name == TimestampArgumentName;
            // For example, a shortest overload of (context, slot, parameterIdentifier, window,
            // timestamp) has 5 parameters. Skipping 2 and dropping the timestamp leaves 5 − 2 − 1
            // = 2 arguments, one of them a parameter reference.
            var arguments = parameters.Skip(ContextAndSlotArguments).Take(parameters.Length - ContextAndSlotArguments - (requiresTimestamp ? 1 : 0)).ToList();

            // Identifier and StaticEntryPoint are both the entry point name. Every built-in takes
            // the execution context first and uses processor storage.
            processorRegistry.RegisterProcessor(uniqueId, new ProcessorRegistration
            {
                Identifier = entryPoint,
                StaticEntryPoint = entryPoint,
                ProcessorType = processorType,
                ArgumentCount = arguments.Count,
                ParameterReferenceArgumentCount = arguments.Count(IsParameterReference),
                CanVariableArgumentReplaceParameterIdentifier = arguments.Any(IsParameterReference) && overloads.Any(o => !o.GetParameters().Any(IsParameterReference)),
                FirstArgumentIsExecutionContext = true,
                RequiresProcessorStorage = true,
                RequiresTimestamp = requiresTimestamp
            });
        }

        /// <summary>
        /// A parameter counts as a reference only if it is a string whose name starts with
        /// "parameter", compared case-sensitively. For example, "parameterIdentifier" counts, but
        /// "Parameter" or a double named "parameterValue" does not.
        /// </summary>
        private static bool IsParameterReference(ParameterInfo parameter)
        {
            return parameter.ParameterType == typeof(string) && parameter.Name.StartsWith("parameter", StringComparison.Ordinal);
        }
    }
}
