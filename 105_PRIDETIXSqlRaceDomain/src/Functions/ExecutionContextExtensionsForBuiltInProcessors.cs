/*
 * Exposes each built-in processor as an extension method on IExecutionContext, so function code
 * can call it directly. Nearly every method asks GetProcessor for a typed processor, using a fixed
 * identifier from BuiltInProcessorUniqueIdentifiers plus the caller's processorSlot. It then
 * forwards its arguments to that processor's Execute and returns the double it produces. Overloads
 * differ in how input arrives: a parameter identifier string or a sample value, an int or a double
 * window size, an int flag or a fixed bool. TimeIntoLap and TimeIntoSession are the exceptions:
 * they work out their result from session timestamps without any processor.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Functions.Processors;
using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public static class ExecutionContextExtensionsForBuiltInProcessors
    {
        /// <summary>
        /// Parameter-driven form of the bilinear lookup: parameterXId and parameterYId name the two
        /// inputs, and executionContext is forwarded to Execute along with fileName and timestamp.
        /// The value-driven overload below uses the same identifier but calls an Execute that takes
        /// no context.
        /// </summary>
        public static double BiLinearInterpolate(this IExecutionContext executionContext, int processorSlot, String fileName, String parameterXId, String parameterYId, long timestamp)
        {
            return executionContext.GetProcessor<BiLinearInterpolateProcessor>(BuiltInProcessorUniqueIdentifiers.BiLinearInterpolate, processorSlot).Execute(executionContext, fileName, parameterXId, parameterYId, timestamp);
        }

        /// <summary>
        /// Value-driven form: inputX and inputY are supplied directly, and Execute receives
        /// fileName, the two values and timestamp but not the context. The processor lookup is
        /// identical to the overload above; only the Execute signature differs.
        /// </summary>
        public static double BiLinearInterpolate(this IExecutionContext executionContext, int processorSlot, String fileName, double inputX, double inputY, long timestamp)
        {
            return executionContext.GetProcessor<BiLinearInterpolateProcessor>(BuiltInProcessorUniqueIdentifiers.BiLinearInterpolate, processorSlot).Execute(fileName, inputX, inputY, timestamp);
        }

        /// <summary>
        /// Only the slot and timestamp are needed; CurrentLapNumberProcessor receives the context
        /// and timestamp and works out the lap number from them.
        /// </summary>
        public static double CurrentLapNumber(this IExecutionContext executionContext, int processorSlot, long timestamp)
        {
            return executionContext.GetProcessor<CurrentLapNumberProcessor>(BuiltInProcessorUniqueIdentifiers.CurrentLapNumber, processorSlot).Execute(executionContext, timestamp);
        }

        /// <summary>
        /// Same shape as CurrentLapNumber: slot and timestamp in, context and timestamp passed on
        /// to DistanceIntoLapProcessor.
        /// </summary>
        public static double DistanceIntoLap(this IExecutionContext executionContext, int processorSlot, long timestamp)
        {
            return executionContext.GetProcessor<DistanceIntoLapProcessor>(BuiltInProcessorUniqueIdentifiers.DistanceIntoLap, processorSlot).Execute(executionContext, timestamp);
        }

        /// <summary>
        /// The string and double overloads share the Derivative identifier and processor type. They
        /// differ only in whether the processor is handed a parameter identifier or a sample value.
        /// </summary>
        public static double Derivative(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<DerivativeProcessor>(BuiltInProcessorUniqueIdentifiers.Derivative, processorSlot).Execute(executionContext, parameterId, timestamp);
        }

        /// <summary>
        /// Takes the sample value itself rather than a parameter identifier; the context and
        /// timestamp are still forwarded.
        /// </summary>
        public static double Derivative(this IExecutionContext executionContext, int processorSlot, double sampleValue, long timestamp)
        {
            return executionContext.GetProcessor<DerivativeProcessor>(BuiltInProcessorUniqueIdentifiers.Derivative, processorSlot).Execute(executionContext, sampleValue, timestamp);
        }

        /// <summary>
        /// First-order filter: only b1, b2, a1 and a2 are supplied, and b3, b4, a3 and a4 are
        /// passed as 0.0, so one ten-argument Execute serves orders one to three. Example: b1=0.5,
        /// b2=0.5, a1=1, a2=0 reaches the processor as 0.5, 0.5, 0, 0, 1, 0, 0, 0. Each order
        /// passes its own identifier to GetProcessor, although all three request
        /// DigitalFilterProcessor.
        /// </summary>
        public static double DigitalFilter1(this IExecutionContext executionContext, int processorSlot, String parameterId, double b1, double b2, double a1, double a2, long timestamp)
        {
            return executionContext.GetProcessor<DigitalFilterProcessor>(BuiltInProcessorUniqueIdentifiers.DigitalFilter1, processorSlot).Execute(executionContext, parameterId, b1, b2, 0.0, 0.0, a1, a2, 0.0, 0.0, timestamp);
        }

        /// <summary>
        /// Sample-value form of the first-order filter, with the same zero padding of the unused
        /// coefficients.
        /// </summary>
        public static double DigitalFilter1(this IExecutionContext executionContext, int processorSlot, double sampleValue, double b1, double b2, double a1, double a2, long timestamp)
        {
            return executionContext.GetProcessor<DigitalFilterProcessor>(BuiltInProcessorUniqueIdentifiers.DigitalFilter1, processorSlot).Execute(executionContext, sampleValue, b1, b2, 0.0, 0.0, a1, a2, 0.0, 0.0, timestamp);
        }

        /// <summary>
        /// Second-order filter: three numerator and three denominator coefficients, with only b4
        /// and a4 padded with 0 before the shared Execute.
        /// </summary>
        public static double DigitalFilter2(this IExecutionContext executionContext, int processorSlot, String parameterId, double b1, double b2, double b3, double a1, double a2, double a3, long timestamp)
        {
            return executionContext.GetProcessor<DigitalFilterProcessor>(BuiltInProcessorUniqueIdentifiers.DigitalFilter2, processorSlot).Execute(executionContext, parameterId, b1, b2, b3, 0, a1, a2, a3, 0, timestamp);
        }

        /// <summary>
        /// Sample-value counterpart of the second-order filter; the padding and identifier match
        /// the overload above.
        /// </summary>
        public static double DigitalFilter2(this IExecutionContext executionContext, int processorSlot, double sampleValue, double b1, double b2, double b3, double a1, double a2, double a3, long timestamp)
        {
            return executionContext.GetProcessor<DigitalFilterProcessor>(BuiltInProcessorUniqueIdentifiers.DigitalFilter2, processorSlot).Execute(executionContext, sampleValue, b1, b2, b3, 0, a1, a2, a3, 0, timestamp);
        }

        /// <summary>
        /// Third-order filter fills all eight coefficient positions, so nothing is padded.
        /// </summary>
        public static double DigitalFilter3(this IExecutionContext executionContext, int processorSlot, String parameterId, double b1, double b2, double b3, double b4, double a1, double a2, double a3, double a4, long timestamp)
        {
            return executionContext.GetProcessor<DigitalFilterProcessor>(BuiltInProcessorUniqueIdentifiers.DigitalFilter3, processorSlot).Execute(executionContext, parameterId, b1, b2, b3, b4, a1, a2, a3, a4, timestamp);
        }

        /// <summary>
        /// Sample-value third-order filter; all eight coefficients are forwarded unchanged.
        /// </summary>
        public static double DigitalFilter3(this IExecutionContext executionContext, int processorSlot, double sampleValue, double b1, double b2, double b3, double b4, double a1, double a2, double a3, double a4, long timestamp)
        {
            return executionContext.GetProcessor<DigitalFilterProcessor>(BuiltInProcessorUniqueIdentifiers.DigitalFilter3, processorSlot).Execute(executionContext, sampleValue, b1, b2, b3, b4, a1, a2, a3, a4, timestamp);
        }

        /// <summary>
        /// Named Filter but looked up under the LowPassFilter identifier. The frequency is
        /// forwarded to LowPassFilterProcessor together with the parameter identifier and
        /// timestamp.
        /// </summary>
        public static double Filter(this IExecutionContext executionContext, int processorSlot, String parameterId, double frequency, long timestamp)
        {
            return executionContext.GetProcessor<LowPassFilterProcessor>(BuiltInProcessorUniqueIdentifiers.LowPassFilter, processorSlot).Execute(executionContext, parameterId, frequency, timestamp);
        }

        /// <summary>
        /// Sample-value low-pass form, sharing the LowPassFilter identifier with the overload
        /// above.
        /// </summary>
        public static double Filter(this IExecutionContext executionContext, int processorSlot, double sampleValue, double frequency, long timestamp)
        {
            return executionContext.GetProcessor<LowPassFilterProcessor>(BuiltInProcessorUniqueIdentifiers.LowPassFilter, processorSlot).Execute(executionContext, sampleValue, frequency, timestamp);
        }

        /// <summary>
        /// High-pass counterpart of Filter, with the same argument order: identifier or sample,
        /// then frequency, then timestamp.
        /// </summary>
        public static double HighPassFilter(this IExecutionContext executionContext, int processorSlot, String parameterId, double frequency, long timestamp)
        {
            return executionContext.GetProcessor<HighPassFilterProcessor>(BuiltInProcessorUniqueIdentifiers.HighPassFilter, processorSlot).Execute(executionContext, parameterId, frequency, timestamp);
        }

        public static double HighPassFilter(this IExecutionContext executionContext, int processorSlot, double sampleValue, double frequency, long timestamp)
        {
            return executionContext.GetProcessor<HighPassFilterProcessor>(BuiltInProcessorUniqueIdentifiers.HighPassFilter, processorSlot).Execute(executionContext, sampleValue, frequency, timestamp);
        }

        /// <summary>
        /// Forwards parameterId and sample to IndexBySampleProcessor. The sample arrives as a
        /// double and is passed unchanged; nothing here rounds it to a whole index.
        /// </summary>
        public static double IndexBySample(this IExecutionContext executionContext, int processorSlot, String parameterId, double sample, long timestamp)
        {
            return executionContext.GetProcessor<IndexBySampleProcessor>(BuiltInProcessorUniqueIdentifiers.IndexBySample, processorSlot).Execute(executionContext, parameterId, sample, timestamp);
        }

        /// <summary>
        /// Forwards parameterId and offset to IndexByTimeProcessor; the double offset is not
        /// converted here.
        /// </summary>
        public static double IndexByTime(this IExecutionContext executionContext, int processorSlot, String parameterId, double offset, long timestamp)
        {
            return executionContext.GetProcessor<IndexByTimeProcessor>(BuiltInProcessorUniqueIdentifiers.IndexByTime, processorSlot).Execute(executionContext, parameterId, offset, timestamp);
        }

        /// <summary>
        /// Integral of a named parameter; the double overload below feeds a sample value through
        /// the same Integral identifier.
        /// </summary>
        public static double Integral(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<IntegralProcessor>(BuiltInProcessorUniqueIdentifiers.Integral, processorSlot).Execute(executionContext, parameterId, timestamp);
        }

        public static double Integral(this IExecutionContext executionContext, int processorSlot, double sampleValue, long timestamp)
        {
            return executionContext.GetProcessor<IntegralProcessor>(BuiltInProcessorUniqueIdentifiers.Integral, processorSlot).Execute(executionContext, sampleValue, timestamp);
        }

        /// <summary>
        /// LapMax, LapMin and the lap mean and deviation methods all take a parameter identifier
        /// and timestamp. They differ only in processor type, identifier and the optional weighting
        /// argument.
        /// </summary>
        public static double LapMax(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<LapMaxProcessor>(BuiltInProcessorUniqueIdentifiers.LapMax, processorSlot).Execute(executionContext, parameterId, timestamp);
        }

        /// <summary>
        /// Without a weighting argument, this calls the Execute of LapMeanProcessor that takes no
        /// bool, so the default weighting is whatever that overload applies. Compare SessionMean,
        /// which passes true explicitly.
        /// </summary>
        public static double LapMean(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<LapMeanProcessor>(BuiltInProcessorUniqueIdentifiers.LapMean, processorSlot).Execute(executionContext, parameterId, timestamp);
        }

        /// <summary>
        /// weightStatistics becomes a bool through weightStatistics &gt; 0: 1 or 5 gives true,
        /// while 0 and any negative value give false.
        /// </summary>
        public static double LapMean(this IExecutionContext executionContext, int processorSlot, String parameterId, int weightStatistics, long timestamp)
        {
            return executionContext.GetProcessor<LapMeanProcessor>(BuiltInProcessorUniqueIdentifiers.LapMean, processorSlot).Execute(executionContext, parameterId, weightStatistics > 0, timestamp);
        }

        public static double LapMin(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<LapMinProcessor>(BuiltInProcessorUniqueIdentifiers.LapMin, processorSlot).Execute(executionContext, parameterId, timestamp);
        }

        /// <summary>
        /// Same int-to-bool rule as LapMean: only a positive weightStatistics requests weighting.
        /// </summary>
        public static double LapStdDev(this IExecutionContext executionContext, int processorSlot, String parameterId, int weightStatistics, long timestamp)
        {
            return executionContext.GetProcessor<LapStdDevProcessor>(BuiltInProcessorUniqueIdentifiers.LapStdDev, processorSlot).Execute(executionContext, parameterId, weightStatistics > 0, timestamp);
        }

        /// <summary>
        /// Calls the Execute without a bool, like the short LapMean overload.
        /// </summary>
        public static double LapStdDev(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<LapStdDevProcessor>(BuiltInProcessorUniqueIdentifiers.LapStdDev, processorSlot).Execute(executionContext, parameterId, timestamp);
        }

        /// <summary>
        /// The cumulative lap methods mirror the per-lap ones, each with its own processor type and
        /// identifier.
        /// </summary>
        public static double CumulativeLapMax(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<CumulativeLapMaxProcessor>(BuiltInProcessorUniqueIdentifiers.CumulativeLapMax, processorSlot).Execute(executionContext, parameterId, timestamp);
        }

        public static double CumulativeLapMean(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<CumulativeLapMeanProcessor>(BuiltInProcessorUniqueIdentifiers.CumulativeLapMean, processorSlot).Execute(executionContext, parameterId, timestamp);
        }

        /// <summary>
        /// As with LapMean, weightStatistics &gt; 0 decides the flag, so -1 gives false.
        /// </summary>
        public static double CumulativeLapMean(this IExecutionContext executionContext, int processorSlot, String parameterId, int weightStatistics, long timestamp)
        {
            return executionContext.GetProcessor<CumulativeLapMeanProcessor>(BuiltInProcessorUniqueIdentifiers.CumulativeLapMean, processorSlot).Execute(executionContext, parameterId, weightStatistics > 0, timestamp);
        }

        public static double CumulativeLapMin(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<CumulativeLapMinProcessor>(BuiltInProcessorUniqueIdentifiers.CumulativeLapMin, processorSlot).Execute(executionContext, parameterId, timestamp);
        }

        /// <summary>
        /// Cumulative standard deviation with the same positive-means-weighted rule.
        /// </summary>
        public static double CumulativeLapStdDev(this IExecutionContext executionContext, int processorSlot, String parameterId, int weightStatistics, long timestamp)
        {
            return executionContext.GetProcessor<CumulativeLapStdDevProcessor>(BuiltInProcessorUniqueIdentifiers.CumulativeLapStdDev, processorSlot).Execute(executionContext, parameterId, weightStatistics > 0, timestamp);
        }

        public static double CumulativeLapStdDev(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<CumulativeLapStdDevProcessor>(BuiltInProcessorUniqueIdentifiers.CumulativeLapStdDev, processorSlot).Execute(executionContext, parameterId, timestamp);
        }

        /// <summary>
        /// lapNumber arrives as a double but is cast to long, which truncates toward zero: 3.9
        /// becomes lap 3 and -0.5 becomes 0.
        /// </summary>
        public static double LapTime(this IExecutionContext executionContext, int processorSlot, double lapNumber, long timestamp)
        {
            return executionContext.GetProcessor<LapTimeProcessor>(BuiltInProcessorUniqueIdentifiers.LapTime, processorSlot).Execute(executionContext, (long)lapNumber, timestamp);
        }

        /// <summary>
        /// Unweighted lap mean: reuses LapMeanProcessor, but requests it under the UwLapMean
        /// identifier and always passes false for weighting.
        /// </summary>
        public static double UwLapMean(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<LapMeanProcessor>(BuiltInProcessorUniqueIdentifiers.UwLapMean, processorSlot).Execute(executionContext, parameterId, false, timestamp);
        }

        /// <summary>
        /// Unweighted lap standard deviation, built the same way from LapStdDevProcessor with the
        /// UwLapStdDev identifier and false.
        /// </summary>
        public static double UwLapStdDev(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<LapStdDevProcessor>(BuiltInProcessorUniqueIdentifiers.UwLapStdDev, processorSlot).Execute(executionContext, parameterId, false, timestamp);
        }

        /// <summary>
        /// Parameter-driven table lookup: the context is forwarded with fileName and parameterId.
        /// </summary>
        public static double LinearInterpolate(this IExecutionContext executionContext, int processorSlot, String fileName, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<LinearInterpolateProcessor>(BuiltInProcessorUniqueIdentifiers.LinearInterpolate, processorSlot).Execute(executionContext, fileName, parameterId, timestamp);
        }

        /// <summary>
        /// Value-driven form: Execute gets fileName, input and timestamp but no context, the same
        /// split that BiLinearInterpolate uses.
        /// </summary>
        public static double LinearInterpolate(this IExecutionContext executionContext, int processorSlot, String fileName, double input, long timestamp)
        {
            return executionContext.GetProcessor<LinearInterpolateProcessor>(BuiltInProcessorUniqueIdentifiers.LinearInterpolate, processorSlot).Execute(fileName, input, timestamp);
        }

        /// <summary>
        /// The int window size is forwarded unchanged to MedianFilterProcessor.
        /// </summary>
        public static double MedianFilter(this IExecutionContext executionContext, int processorSlot, String parameterId, int windowSize, long timestamp)
        {
            return executionContext.GetProcessor<MedianFilterProcessor>(BuiltInProcessorUniqueIdentifiers.MedianFilter, processorSlot).Execute(executionContext, parameterId, windowSize, timestamp);
        }

        /// <summary>
        /// A double window size goes through SafeConvertToWindowSize first, then reaches the same
        /// Execute as the int overload.
        /// </summary>
        public static double MedianFilter(this IExecutionContext executionContext, int processorSlot, String parameterId, double windowSize, long timestamp)
        {
            return executionContext.GetProcessor<MedianFilterProcessor>(BuiltInProcessorUniqueIdentifiers.MedianFilter, processorSlot).Execute(executionContext, parameterId, windowSize.SafeConvertToWindowSize(), timestamp);
        }

        /// <summary>
        /// The fixed-window variants pass 17, 25 or 9 as the window size. Each uses its own
        /// identifier rather than MedianFilter, although all share MedianFilterProcessor.
        /// </summary>
        public static double MedianFilter17(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<MedianFilterProcessor>(BuiltInProcessorUniqueIdentifiers.MedianFilter17, processorSlot).Execute(executionContext, parameterId, 17, timestamp);
        }

        public static double MedianFilter25(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<MedianFilterProcessor>(BuiltInProcessorUniqueIdentifiers.MedianFilter25, processorSlot).Execute(executionContext, parameterId, 25, timestamp);
        }

        public static double MedianFilter9(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<MedianFilterProcessor>(BuiltInProcessorUniqueIdentifiers.MedianFilter9, processorSlot).Execute(executionContext, parameterId, 9, timestamp);
        }

        public static double MovingAverage(this IExecutionContext executionContext, int processorSlot, String parameterId, int windowSize, long timestamp)
        {
            return executionContext.GetProcessor<MovingAverageProcessor>(BuiltInProcessorUniqueIdentifiers.MovingAverage, processorSlot).Execute(executionContext, parameterId, windowSize, timestamp);
        }

        /// <summary>
        /// Converts the double window size with SafeConvertToWindowSize, then calls the int
        /// overload above, so both overloads end in the same GetProcessor call.
        /// </summary>
        public static double MovingAverage(this IExecutionContext executionContext, int processorSlot, String parameterId, double windowSize, long timestamp)
        {
            return MovingAverage(executionContext, processorSlot, parameterId, windowSize.SafeConvertToWindowSize(), timestamp);
        }

        /// <summary>
        /// Only a parameter-identifier form is offered; the frequency and timestamp are forwarded
        /// unchanged.
        /// </summary>
        public static double PhaseCompFilter(this IExecutionContext executionContext, int processorSlot, String parameterId, double frequency, long timestamp)
        {
            return executionContext.GetProcessor<PhaseCompFilterProcessor>(BuiltInProcessorUniqueIdentifiers.PhaseCompFilter, processorSlot).Execute(executionContext, parameterId, frequency, timestamp);
        }

        /// <summary>
        /// The double overload below converts its window size with SafeConvertToWindowSize before
        /// making the same call.
        /// </summary>
        public static double SamplesMax(this IExecutionContext executionContext, int processorSlot, String parameterId, int windowSize, long timestamp)
        {
            return executionContext.GetProcessor<SamplesMaxProcessor>(BuiltInProcessorUniqueIdentifiers.SamplesMax, processorSlot).Execute(executionContext, parameterId, windowSize, timestamp);
        }

        public static double SamplesMax(this IExecutionContext executionContext, int processorSlot, String parameterId, double windowSize, long timestamp)
        {
            return executionContext.GetProcessor<SamplesMaxProcessor>(BuiltInProcessorUniqueIdentifiers.SamplesMax, processorSlot).Execute(executionContext, parameterId, windowSize.SafeConvertToWindowSize(), timestamp);
        }

        /// <summary>
        /// Minimum counterpart of SamplesMax, with the same int and double window-size overloads.
        /// </summary>
        public static double SamplesMin(this IExecutionContext executionContext, int processorSlot, String parameterId, int windowSize, long timestamp)
        {
            return executionContext.GetProcessor<SamplesMinProcessor>(BuiltInProcessorUniqueIdentifiers.SamplesMin, processorSlot).Execute(executionContext, parameterId, windowSize, timestamp);
        }

        public static double SamplesMin(this IExecutionContext executionContext, int processorSlot, String parameterId, double windowSize, long timestamp)
        {
            return executionContext.GetProcessor<SamplesMinProcessor>(BuiltInProcessorUniqueIdentifiers.SamplesMin, processorSlot).Execute(executionContext, parameterId, windowSize.SafeConvertToWindowSize(), timestamp);
        }

        /// <summary>
        /// Takes no timestamp: only the context and the parameter identifier reach
        /// SamplesPerSecondProcessor.
        /// </summary>
        public static double SamplesPerSec(this IExecutionContext executionContext, int processorSlot, String parameterId)
        {
            return executionContext.GetProcessor<SamplesPerSecondProcessor>(BuiltInProcessorUniqueIdentifiers.SamplesPerSec, processorSlot).Execute(executionContext, parameterId);
        }

        /// <summary>
        /// The session-wide statistics take the same arguments as the lap ones but use the Session
        /// processor types.
        /// </summary>
        public static double SessionMax(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<SessionMaxProcessor>(BuiltInProcessorUniqueIdentifiers.SessionMax, processorSlot).Execute(executionContext, parameterId, timestamp);
        }

        /// <summary>
        /// weightStatistics &gt; 0 selects weighting, so 0 or any negative value asks for an
        /// unweighted mean.
        /// </summary>
        public static double SessionMean(this IExecutionContext executionContext, int processorSlot, String parameterId, int weightStatistics, long timestamp)
        {
            return executionContext.GetProcessor<SessionMeanProcessor>(BuiltInProcessorUniqueIdentifiers.SessionMean, processorSlot).Execute(executionContext, parameterId, weightStatistics > 0, timestamp);
        }

        /// <summary>
        /// With no weighting argument, the session mean passes true, so weighting is on by default.
        /// This differs from LapMean, whose short overload calls a separate Execute.
        /// </summary>
        public static double SessionMean(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<SessionMeanProcessor>(BuiltInProcessorUniqueIdentifiers.SessionMean, processorSlot).Execute(executionContext, parameterId, true, timestamp);
        }

        public static double SessionMin(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<SessionMinProcessor>(BuiltInProcessorUniqueIdentifiers.SessionMin, processorSlot).Execute(executionContext, parameterId, timestamp);
        }

        public static double SessionStdDev(this IExecutionContext executionContext, int processorSlot, String parameterId, int weightStatistics, long timestamp)
        {
            return executionContext.GetProcessor<SessionStdDevProcessor>(BuiltInProcessorUniqueIdentifiers.SessionStdDev, processorSlot).Execute(executionContext, parameterId, weightStatistics > 0, timestamp);
        }

        /// <summary>
        /// Like SessionMean, the short overload passes true for weighting.
        /// </summary>
        public static double SessionStdDev(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<SessionStdDevProcessor>(BuiltInProcessorUniqueIdentifiers.SessionStdDev, processorSlot).Execute(executionContext, parameterId, true, timestamp);
        }

        /// <summary>
        /// Unweighted session mean: SessionMeanProcessor under the UwSessionMean identifier, with
        /// the flag fixed to false.
        /// </summary>
        public static double UwSessionMean(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<SessionMeanProcessor>(BuiltInProcessorUniqueIdentifiers.UwSessionMean, processorSlot).Execute(executionContext, parameterId, false, timestamp);
        }

        /// <summary>
        /// Unweighted session standard deviation: same pattern with the UwSessionStdDev identifier.
        /// </summary>
        public static double UwSessionStdDev(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<SessionStdDevProcessor>(BuiltInProcessorUniqueIdentifiers.UwSessionStdDev, processorSlot).Execute(executionContext, parameterId, false, timestamp);
        }

        /// <summary>
        /// Shorter form that delegates with persistency 0, which the overload below turns into
        /// false.
        /// </summary>
        public static double SetEvent(this IExecutionContext executionContext, int processorSlot, String eventName, String description, String group, int type, long timestamp)
        {
            return executionContext.SetEvent(processorSlot, eventName, description, group, type, 0, timestamp);
        }

        /// <summary>
        /// persistency &gt; 0 becomes the bool handed to SetEventProcessor; the event name,
        /// description, group and type are forwarded unchanged.
        /// </summary>
        public static double SetEvent(this IExecutionContext executionContext, int processorSlot, String eventName, String description, String group, int type, int persistency, long timestamp)
        {
            return executionContext.GetProcessor<SetEventProcessor>(BuiltInProcessorUniqueIdentifiers.SetEvent, processorSlot).Execute(executionContext, eventName, description, group, type, persistency > 0, timestamp);
        }

        /// <summary>
        /// Takes only a slot: SetLapProcessor receives the context and nothing else.
        /// </summary>
        public static double SetLap(this IExecutionContext executionContext, int processorSlot)
        {
            return executionContext.GetProcessor<SetLapProcessor>(BuiltInProcessorUniqueIdentifiers.SetLap, processorSlot).Execute(executionContext);
        }

        /// <summary>
        /// Seconds since the start of the lap containing timestamp, found through
        /// LapCollection.FindLap, with no processor slot involved.
        /// </summary>
        public static double TimeIntoLap(this IExecutionContext executionContext, long timestamp)
        {
            // This does not use the Lap Processor code, which is more efficient for a search type problem.
            Lap currentLap = executionContext.Session.LapCollection.FindLap(timestamp);
            // When no lap contains the timestamp, FindLap's null result leads to 0 being returned.
            if (currentLap != null)
            {
                // The difference is divided by 1,000,000,000, treating timestamps as nanoseconds:
                // timestamp 5,500,000,000 in a lap starting at 2,000,000,000 gives 3.5.
                return (timestamp - currentLap.StartTime) / 1000000000.0;
            }
            else
            {
                return 0;
            }
        }

        public static double TimeIntoSession(this IExecutionContext executionContext, long timestamp)
        {
            // Same division against Session.StartTime; a timestamp before the session start gives
            // a negative value.
            return (timestamp - executionContext.Session.StartTime) / 1000000000.0;
        }

        public static double TimeOfDay(this IExecutionContext executionContext, int processorSlot, long timestamp)
        {
            // Time of day at timestamp, delegated to TimeOfDayProcessor with the context.
            return executionContext.GetProcessor<TimeOfDayProcessor>(BuiltInProcessorUniqueIdentifiers.TimeOfDay, processorSlot).Execute(executionContext, timestamp);
        }

        /// <summary>
        /// Passes fileName and logEntry to WriteToLogProcessor; unlike most methods here, there is
        /// no timestamp argument.
        /// </summary>
        public static double WriteToLog(this IExecutionContext executionContext, int processorSlot, String fileName, string logEntry)
        {
            return executionContext.GetProcessor<WriteToLogProcessor>(BuiltInProcessorUniqueIdentifiers.WriteToLog, processorSlot).Execute(executionContext, fileName, logEntry);
        }

        /// <summary>
        /// Returns one value from the lap best fit of parameterYId against parameterXId; order and
        /// coefficientIndex are forwarded unchanged.
        /// </summary>
        public static double LapBestFit(this IExecutionContext executionContext, int processorSlot, String parameterXId, String parameterYId, int order, int coefficientIndex, long timestamp)
        {
            return executionContext.GetProcessor<LapBestFitProcessor>(BuiltInProcessorUniqueIdentifiers.LapBestFit, processorSlot).Execute(executionContext, parameterXId, parameterYId, order, coefficientIndex, timestamp);
        }

        /// <summary>
        /// The slope is the LapBestFit call with order fixed at 2 and coefficientIndex 1.
        /// </summary>
        public static double LinearRegressionSlope(this IExecutionContext executionContext, int processorSlot, String parameterXId, String parameterYId, long timestamp)
        {
            return executionContext.GetProcessor<LapBestFitProcessor>(BuiltInProcessorUniqueIdentifiers.LinearRegressionSlope, processorSlot).Execute(executionContext, parameterXId, parameterYId, 2, 1, timestamp);
        }

        /// <summary>
        /// The offset reads coefficientIndex 0 from the same order-2 call used by
        /// LinearRegressionSlope.
        /// </summary>
        public static double LinearRegressionOffset(this IExecutionContext executionContext, int processorSlot, String parameterXId, String parameterYId, long timestamp)
        {
            return executionContext.GetProcessor<LapBestFitProcessor>(BuiltInProcessorUniqueIdentifiers.LinearRegressionOffset, processorSlot).Execute(executionContext, parameterXId, parameterYId, 2, 0, timestamp);
        }

        /// <summary>
        /// Also uses order 2, but with coefficientIndex -2; what LapBestFitProcessor returns for
        /// that index is decided inside the processor.
        /// </summary>
        public static double LinearRegressionR2(this IExecutionContext executionContext, int processorSlot, String parameterXId, String parameterYId, long timestamp)
        {
            return executionContext.GetProcessor<LapBestFitProcessor>(BuiltInProcessorUniqueIdentifiers.LinearRegressionOffset, processorSlot).Execute(executionContext, parameterXId, parameterYId, 2, -2, timestamp);
        }

        /// <summary>
        /// The error state of the named parameter at timestamp is returned as a double, like every
        /// other method here.
        /// </summary>
        public static double IsInError(this IExecutionContext executionContext, int processorSlot, String parameterId, long timestamp)
        {
            return executionContext.GetProcessor<IsInErrorProcessor>(BuiltInProcessorUniqueIdentifiers.IsInError, processorSlot).Execute(executionContext, parameterId, timestamp);
        }
    }
}
