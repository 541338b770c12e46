/*
 * Computes a derived parameter by feeding the values of several source parameters into a function
 * template, giving one output sample per step in the merged source timelines. GetSamples pulls
 * samples from each source parameter data access over the requested range and hands them to
 * GetOutputSamples. That method merges the timelines by holding each source's current value,
 * evaluating the function, and then advancing every source whose next sample comes earliest.
 * GetOutputSamplesx runs a similar merge over a dictionary of sample arrays using iterators. The
 * caller's arrays are filled from index 0, and the returned count tells how many entries are
 * valid.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Do not use this class! It is only for SqlRace internal use.
    /// </summary>
    internal class FunctionParameterDataAccess : ParameterDataAccessBase
    {
        private readonly IFunctionTemplate function;
        private readonly IEnumerable<ParameterDataAccess> sourcePdas;

        internal FunctionParameterDataAccess(IFunctionTemplate function,
                                             IEnumerable<ParameterDataAccess> sourcePdas)
        {
            // SampleTime is one second in ticks, since TicksPerMillisecond is 10,000.
            SampleTime = (1000 * TimeSpan.TicksPerMillisecond);
            this.function = function;
            this.sourcePdas = sourcePdas;
        }

        public override int GetSamples(int maximumNumberOfSamples,
                                       long startTimeStamp,
                                       long endTimeStamp,
                                       ref double[] data,
                                       ref DataStatusType[] status,
                                       ref long[] time)
        {
            this.ValidateStartPositionOfPda();
            ValidateArguments(maximumNumberOfSamples, data, status);

            // Sources keep the order of sourcePdas, and that order becomes the order of values in
            // the function's parameter array. GetOutputSamples does not read the identifier key.
            var sources = new List<KeyValuePair<string, ISampleArray>>();
            foreach (var sourcePda in this.sourcePdas)
            {
                var sampleArray = sourcePda.GetSamples(maximumNumberOfSamples, startTimeStamp, endTimeStamp, new SampleArray());
                sources.Add(new KeyValuePair<string, ISampleArray>(sourcePda.Parameter.Identifier, sampleArray));
            }
            return GetOutputSamples(maximumNumberOfSamples, sources, ref data, ref time, ref status);
        }

        internal int GetOutputSamples(int maximumNumberOfSamples, List<KeyValuePair<string, ISampleArray>> sourceSamples, ref double[] data, ref long[] time, ref DataStatusType[] status)
        {
            int nSources = sourceSamples.Count;
            double[][] sampleSources = new double[nSources][];
            long[][] timeSources = new long[nSources][];
            int[] sourceLength = new int[nSources];
            for (int i = 0; i < sourceSamples.Count; i++)
            {
                var sampleArray = sourceSamples[i].Value;
                // Every source needs at least one sample; an empty source gives no output.
                var sampleValues = new double[sampleArray.Count];
                var timestamps = new long[sampleArray.Count];
                var statuses = new DataStatusType[sampleArray.Count];
                sampleArray.ToArrays(ref sampleValues, ref timestamps, ref statuses);
                sampleSources[i] = sampleValues;
                timeSources[i] = timestamps;
                sourceLength[i] = sampleArray.Count;
            }
            if (sourceLength.Any(l => l == 0))
            {
                return 0;
            }

            var sw = new Stopwatch();

            // start with sample 0 from each source
            var iAdances = new int[nSources];
            // start by pointing back at sample 0 that we will look at in next phase
            var nextSampleTimes = new int[nSources];
            // move the next sample onwards if there is one available
            for(int i = 0; i < nSources; i++)
            {
                // While a source has a further sample, nextSampleTimes[i] always equals
                // iAdances[i] + 1. A value of -1 marks a single-sample source that never advances.
                nextSampleTimes[i] = (sourceLength[i] > 1 ? 1 : -1);
            }
            // initialise the input parameters for the user function
            double[] parameters = new double[nSources];

            // find the latest of all the first samples sample
            int outputCount = 0;
            // The first output is stamped with the latest of the first timestamps, so no output is
            // dated before every source has a value.
            long lastTime = long.MinValue;
            for (int i = 0; i < nSources; i++)
            {
                var times = timeSources[i];
                int iSample = iAdances[i];
                long t = times[iSample];
                lastTime = Math.Max(lastTime, t);
            }

            // Worked example: source A has samples at 0, 10 and 20, and source B at 5 and 15, so
            // lastTime starts at 5. Outputs come at 5 (A0, B0), 10 (A1, B0), 15 (A1, B1) and 20
            // (A2, B1). After that neither source has a next sample, and the loop stops with four
            // outputs.
            while (outputCount < maximumNumberOfSamples)
            {
                // find the next time from anywhere
                long nextTime = long.MaxValue;
                for (int i = 0; i < nSources; i++)
                {
                    double[] values = sampleSources[i];
                    long[] times = timeSources[i];
                    int iSample = iAdances[i];
                    double y = values[iSample];
                    int iNextTime = nextSampleTimes[i];
                    // An exhausted source still contributes its last value but takes no part in
                    // choosing nextTime. If every source is exhausted, nextTime stays
                    // long.MaxValue.
                    if (iNextTime >= 0 && iNextTime < sourceLength[i])
                    {
                        if (nextTime > times[iNextTime])
                        {
                            nextTime = times[iNextTime];
                        }
                    }
                    parameters[i] = y;
                }
                // call function
                sw.Start();
                data[outputCount] = function.GetValue(parameters);
                sw.Stop();
                // Each output is stamped with the time at which its combination of inputs became
                // current, not with nextTime.
                time[outputCount] = lastTime;
                status[outputCount] = DataStatusType.Sample;
                outputCount++;
                // find all that are using this time and advance
                bool shouldContinue = false;
                for (int i = 0; i < nSources; i++)
                {
                    var times = timeSources[i];
                    var iTime = nextSampleTimes[i];
                    if (iTime >= 0 && iTime < sourceLength[i] && times[iTime] == nextTime)
                    {
                        lastTime = Math.Max(lastTime, nextTime);
                        iAdances[i]++;
                        nextSampleTimes[i]++;
                        // The advanced index equals the former next index, which was just checked
                        // to be in range, so this is true whenever any source advanced. It stays
                        // false only when no source had a sample at nextTime, and that ends the
                        // loop.
                        shouldContinue = iAdances[i] < sourceLength[i];
                    }
                }
                if (!shouldContinue)
                {
                    break;
                }
            }
            // The stopwatch was started and stopped around each function call, so the logged
            // figure is the total time spent inside the function template.
            Log.Write(LoggerEventType.Error, string.Format("Time spent in execution of user function: {0}", sw.ElapsedMilliseconds));
            return outputCount;
        }

        /// <summary>
        /// Walks one iterator per dictionary entry. The loop ends when any iterator reports no more
        /// samples, or when the output count reaches one less than maximumNumberOfSamples.
        /// </summary>
        internal int GetOutputSamplesx(int maximumNumberOfSamples, Dictionary<string, ISampleArray> sourceSamples, 
            ref double[] data, ref long[] time, ref DataStatusType[] status)
        {
            bool shouldContinue = true;
            var iterators = sourceSamples.Select(x => new SampleArrayIterator(x)).ToList();
            int n = iterators.Count;
            double[] testParameters = new double[n];
            int ires = 0;
            int sourceNLimit = maximumNumberOfSamples - 1;
            while (shouldContinue && ires < sourceNLimit)
            {
                long t0 = long.MinValue, t1 = long.MaxValue;
                for (int k = 0; k < n; k++)
                {
                    var it = iterators[k];
                    if (!it.HasMoreSamples)
                    {
                        shouldContinue = false;
                        break;
                    }
                    // Each output takes the latest current timestamp, t0. Meanwhile t1 becomes the
                    // earliest next timestamp, which decides which iterators move on.
                    t0 = Math.Max(t0, it.CurrentSampleTimestamp);
                    t1 = Math.Min(t1, it.NextSampleTimestamp);
                    testParameters[k] = it.CurrentSampleValue;
                }
                if (shouldContinue)
                {
                    data[ires] = function.GetValue(testParameters);
                    time[ires] = t0;
                    status[ires] = DataStatusType.Sample;
                    ires++;
                    for (int k = 0; k < n; k++)
                    {
                        var it = iterators[k];
                        // Only iterators whose next sample falls at t1 advance, so sources sharing
                        // that timestamp move together.
                        if (it.NextSampleTimestamp == t1)
                        {
                            it.Advance();
                        }
                    }
                }
            }
            return ires;
        }

        /// <summary>
        /// Only suppresses finalization; nothing else is released here.
        /// </summary>
        public override void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
