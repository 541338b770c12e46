using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Enumerators;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Reads one parameter across the composite sessions of a container: each call is run on the
    /// parameter data access of every composite session (through the execution service) and the
    /// results are keyed by composite session key. With <see cref="IsDifferencePda"/> set, data
    /// results also hold the primary minus the first compared session under
    /// <see cref="CompositeSessionKey.Empty"/>.
    /// </summary>
    public class CompositeContainerParameterDataAccess : ICompositeContainerParameterDataAccess
    {
        private readonly ICompositeSession primarySession;
        private readonly List<KeyValuePair<CompositeSessionKey, ICompositeParameterDataAccess>> pdas = new List<KeyValuePair<CompositeSessionKey, ICompositeParameterDataAccess>>();
        private readonly ICompositePdaExecutionService executionService;

        /// <summary>
        /// Every session gets the same identifier, and that identifier also becomes
        /// ParameterIdentifier. ToDictionary throws when two sessions share a key.
        /// </summary>
        public CompositeContainerParameterDataAccess(ICompositeSession primarySession, IList<ICompositeSession> compositeSessions,
            string identifier, ICompositePdaExecutionService executionService)
            : this(primarySession, compositeSessions, compositeSessions.ToDictionary(s => s.Key, s => identifier), identifier, executionService)
        {
        }

        public CompositeContainerParameterDataAccess(ICompositeSession primarySession, IList<ICompositeSession> compositeSessions,
            IDictionary<CompositeSessionKey, string> parameterIdentifiers, string parameterIdentifiersList, ICompositePdaExecutionService executionService)
        {
            this.primarySession = primarySession;
            this.executionService = executionService;
            // ParameterIdentifier is the list string as given, not built from the per-session
            // identifiers.
            ParameterIdentifier = parameterIdentifiersList;
            foreach (var session in compositeSessions)
            {
                // A session with no identifier, or a null one, gets no parameter data access. It
                // is left out of every read and every result.
                if (!parameterIdentifiers.TryGetValue(session.Key, out var identifier) || identifier == null)
                {
                    continue;
                }

                var pda = session.CreateParameterDataAccess(identifier);
                // Each access's events are forwarded as the container's own. Dispose unhooks them.
                pda.Invalidated += OnInvalidated;
                pda.UnderlyingDataSourceChanged += OnUnderlyingDataSourceChanged;
                // pdas keeps the order of compositeSessions. Execution indices, count arrays and
                // the compared session in the difference all follow this order.
                pdas.Add(new KeyValuePair<CompositeSessionKey, ICompositeParameterDataAccess>(session.Key, pda));
            }

            // UnderlyingPdas is built once here from pdas and is not changed afterwards.
            UnderlyingPdas = pdas.ToDictionary(p => p.Key, p => p.Value);
        }

        public event EventHandler Invalidated;

        public event EventHandler UnderlyingDataSourceChanged;

        public bool IsInitialized { get; set; }

        public IReadOnlyDictionary<CompositeSessionKey, ICompositeParameterDataAccess> UnderlyingPdas { get; }

        public string ParameterIdentifier { get; }

        public long SampleTime
        {
            // The getter reads only the primary access and gives 0 when there is none. The setter
            // writes to every access.
            get => PrimaryPda?.SampleTime ?? 0;
            set => Each((k, p) => p.SampleTime = value);
        }

        public bool IsDifferencePda { get; set; }

        /// <summary>
        /// Uses the primary session's access when it has one, otherwise the first in pdas order,
        /// and null when there are no accesses.
        /// </summary>
        private ICompositeParameterDataAccess PrimaryPda =>
            primarySession != null && UnderlyingPdas.TryGetValue(primarySession.Key, out var pda) ? pda : pdas.Select(p => p.Value).FirstOrDefault();

        public void GetNextData(int numberOfSamples, ref Dictionary<CompositeSessionKey, double[]> data, ref Dictionary<CompositeSessionKey, DataStatusType[]> status)
        {
            // Each access may replace its array through ref. The result goes back through Store,
            // which locks the dictionary so writes from actions on different threads do not
            // overlap.
            var d = Prepare(ref data, k => numberOfSamples);
            var s = Prepare(ref status, k => numberOfSamples);
            Each((k, p) => { var a = d[k]; var b = s[k]; p.GetNextData(numberOfSamples, ref a, ref b); Store(d, k, a); Store(s, k, b); });
            // The difference entry is added only after every session has been read.
            AddDifference(d, s);
        }

        public void GetNextData(int numberOfSamples, SampleModeType sampleMode, bool interpolate,
            ref Dictionary<CompositeSessionKey, double[]> data, ref Dictionary<CompositeSessionKey, DataStatusType[]> status)
        {
            var d = Prepare(ref data, k => numberOfSamples);
            var s = Prepare(ref status, k => numberOfSamples);
            Each((k, p) => { var a = d[k]; var b = s[k]; p.GetNextData(numberOfSamples, sampleMode, interpolate, ref a, ref b); Store(d, k, a); Store(s, k, b); });
            AddDifference(d, s);
        }

        /// <summary>
        /// Min/max and min-max-mean reads never get a difference entry.
        /// </summary>
        public void GetNextData(int numberOfSamples, bool interpolate, ref Dictionary<CompositeSessionKey, double[]> minimumValues,
            ref Dictionary<CompositeSessionKey, double[]> maximumValues, ref Dictionary<CompositeSessionKey, DataStatusType[]> status)
        {
            var mn = Prepare(ref minimumValues, k => numberOfSamples);
            var mx = Prepare(ref maximumValues, k => numberOfSamples);
            var s = Prepare(ref status, k => numberOfSamples);
            Each((k, p) =>
            {
                var a = mn[k]; var b = mx[k]; var c = s[k];
                p.GetNextData(numberOfSamples, interpolate, ref a, ref b, ref c);
                Store(mn, k, a); Store(mx, k, b); Store(s, k, c);
            });
        }

        /// <summary>
        /// Same as the overload above, with interpolate false.
        /// </summary>
        public void GetNextData(int numberOfSamples, ref Dictionary<CompositeSessionKey, double[]> minimumValues,
            ref Dictionary<CompositeSessionKey, double[]> maximumValues, ref Dictionary<CompositeSessionKey, DataStatusType[]> status)
        {
            GetNextData(numberOfSamples, false, ref minimumValues, ref maximumValues, ref status);
        }

        public void GetNextData(int numberOfSamples, bool interpolate, ref Dictionary<CompositeSessionKey, MinimumMaximumMeanDouble[]> minimumMaximumMeanValues,
            ref Dictionary<CompositeSessionKey, DataStatusType[]> status)
        {
            var d = Prepare(ref minimumMaximumMeanValues, k => numberOfSamples);
            var s = Prepare(ref status, k => numberOfSamples);
            Each((k, p) => { var a = d[k]; var b = s[k]; p.GetNextData(numberOfSamples, interpolate, ref a, ref b); Store(d, k, a); Store(s, k, b); });
        }

        /// <summary>
        /// Every session is read at the same timestamps.
        /// </summary>
        public void GetNextData(long[] sampleTimestamps, ref Dictionary<CompositeSessionKey, double[]> data, ref Dictionary<CompositeSessionKey, DataStatusType[]> status)
        {
            GetNextData(pdas.ToDictionary(p => p.Key, p => sampleTimestamps), ref data, ref status);
        }

        public void GetNextData(long[] sampleTimestamps, SampleModeType sampleMode, bool interpolate,
            ref Dictionary<CompositeSessionKey, double[]> data, ref Dictionary<CompositeSessionKey, DataStatusType[]> status)
        {
            GetNextData(pdas.ToDictionary(p => p.Key, p => sampleTimestamps), sampleMode, interpolate, ref data, ref status);
        }

        public void GetNextData(Dictionary<CompositeSessionKey, long[]> sampleTimestamps, ref Dictionary<CompositeSessionKey, double[]> data,
            ref Dictionary<CompositeSessionKey, DataStatusType[]> status)
        {
            // Only sessions with an entry in sampleTimestamps are sized and read; the others keep
            // what the caller passed. With 3 timestamps for A and 5 for B, the arrays hold at
            // least 3 and 5 items.
            var d = Prepare(ref data, k => sampleTimestamps[k].Length, sampleTimestamps.ContainsKey);
            var s = Prepare(ref status, k => sampleTimestamps[k].Length, sampleTimestamps.ContainsKey);
            Each((k, p) => { var a = d[k]; var b = s[k]; p.GetNextData(sampleTimestamps[k], ref a, ref b); Store(d, k, a); Store(s, k, b); },
                sampleTimestamps.ContainsKey);
            AddDifference(d, s);
        }

        public void GetNextData(Dictionary<CompositeSessionKey, long[]> sampleTimestamps, SampleModeType sampleMode, bool interpolate,
            ref Dictionary<CompositeSessionKey, double[]> data, ref Dictionary<CompositeSessionKey, DataStatusType[]> status)
        {
            var d = Prepare(ref data, k => sampleTimestamps[k].Length, sampleTimestamps.ContainsKey);
            var s = Prepare(ref status, k => sampleTimestamps[k].Length, sampleTimestamps.ContainsKey);
            Each((k, p) => { var a = d[k]; var b = s[k]; p.GetNextData(sampleTimestamps[k], sampleMode, interpolate, ref a, ref b); Store(d, k, a); Store(s, k, b); },
                sampleTimestamps.ContainsKey);
            AddDifference(d, s);
        }

        public void GetNextData(long[] timestamps, bool interpolate, ref Dictionary<CompositeSessionKey, double[]> minimumValues,
            ref Dictionary<CompositeSessionKey, double[]> maximumValues, ref Dictionary<CompositeSessionKey, DataStatusType[]> status)
        {
            GetNextData(pdas.ToDictionary(p => p.Key, p => timestamps), interpolate, ref minimumValues, ref maximumValues, ref status);
        }

        public void GetNextData(Dictionary<CompositeSessionKey, long[]> timestamps, bool interpolate, ref Dictionary<CompositeSessionKey, double[]> minimumValues,
            ref Dictionary<CompositeSessionKey, double[]> maximumValues, ref Dictionary<CompositeSessionKey, DataStatusType[]> status)
        {
            var mn = Prepare(ref minimumValues, k => timestamps[k].Length, timestamps.ContainsKey);
            var mx = Prepare(ref maximumValues, k => timestamps[k].Length, timestamps.ContainsKey);
            var s = Prepare(ref status, k => timestamps[k].Length, timestamps.ContainsKey);
            Each((k, p) =>
            {
                var a = mn[k]; var b = mx[k]; var c = s[k];
                p.GetNextData(timestamps[k], interpolate, ref a, ref b, ref c);
                Store(mn, k, a); Store(mx, k, b); Store(s, k, c);
            }, timestamps.ContainsKey);
        }

        public int[] GetNextSamples(int numberOfSamples, ref Dictionary<CompositeSessionKey, double[]> data,
            ref Dictionary<CompositeSessionKey, DataStatusType[]> status, ref Dictionary<CompositeSessionKey, long[]> time)
        {
            // The returned counts are indexed in pdas order, not keyed by session.
            return Samples((ICompositeParameterDataAccess p, ref double[] a, ref DataStatusType[] b, ref long[] c) => p.GetNextSamples(numberOfSamples, ref a, ref b, ref c),
                numberOfSamples, ref data, ref status, ref time);
        }

        public int[] GetPreviousSamples(int numberOfSamples, ref Dictionary<CompositeSessionKey, double[]> data,
            ref Dictionary<CompositeSessionKey, DataStatusType[]> status, ref Dictionary<CompositeSessionKey, long[]> time)
        {
            return Samples((ICompositeParameterDataAccess p, ref double[] a, ref DataStatusType[] b, ref long[] c) => p.GetPreviousSamples(numberOfSamples, ref a, ref b, ref c),
                numberOfSamples, ref data, ref status, ref time);
        }

        public int[] GetSamples(int maximumNumberOfSamples, long startTimeStamp, long endTimeStamp, ref Dictionary<CompositeSessionKey, double[]> data,
            ref Dictionary<CompositeSessionKey, DataStatusType[]> status, ref Dictionary<CompositeSessionKey, long[]> time)
        {
            return Samples((ICompositeParameterDataAccess p, ref double[] a, ref DataStatusType[] b, ref long[] c) =>
                    p.GetSamples(maximumNumberOfSamples, startTimeStamp, endTimeStamp, ref a, ref b, ref c),
                maximumNumberOfSamples, ref data, ref status, ref time);
        }

        public int[] GetPreviousSamples(long endTime, ref Dictionary<CompositeSessionKey, double[]> data,
            ref Dictionary<CompositeSessionKey, DataStatusType[]> status, ref Dictionary<CompositeSessionKey, long[]> time)
        {
            // Reading up to a time has no known count, so size 0 keeps any caller array and
            // otherwise creates an empty one. The access can replace either through ref.
            return Samples((ICompositeParameterDataAccess p, ref double[] a, ref DataStatusType[] b, ref long[] c) => p.GetPreviousSamples(endTime, ref a, ref b, ref c),
                0, ref data, ref status, ref time);
        }

        public int[] GetNextSamples(long endTime, ref Dictionary<CompositeSessionKey, double[]> data,
            ref Dictionary<CompositeSessionKey, DataStatusType[]> status, ref Dictionary<CompositeSessionKey, long[]> time)
        {
            return Samples((ICompositeParameterDataAccess p, ref double[] a, ref DataStatusType[] b, ref long[] c) => p.GetNextSamples(endTime, ref a, ref b, ref c),
                0, ref data, ref status, ref time);
        }

        public Dictionary<CompositeSessionKey, Dictionary<SessionKey, long?>> GetSamplesCount(long startTimeStamp, long endTimeStamp)
        {
            // The outer key is the composite session and the inner key the underlying session.
            return Collect(p => p.GetSamplesCount(startTimeStamp, endTimeStamp));
        }

        public Dictionary<CompositeSessionKey, Dictionary<SessionKey, long?>> GetSamplesCountEstimate(long startTimeStamp, long endTimeStamp)
        {
            return Collect(p => p.GetSamplesCountEstimate(startTimeStamp, endTimeStamp));
        }

        /// <summary>
        /// Statistics of each composite session's primary underlying session; with isEos the span
        /// runs from the start time to the end of that session.
        /// </summary>
        public Dictionary<CompositeSessionKey, CompositeStatistics> GetDataStatistics(long startTimeStamp, long duration,
            bool weightStatistics, StatisticOption statisticOption, bool isEos = false)
        {
            return Collect(p =>
            {
                // With isEos the span is the latest known end time minus startTimeStamp, so start
                // 1000 and end 5000 give 4000. With no end time known the span is 0.
                var span = isEos ? (p.GetEndTime().Values.Max() ?? startTimeStamp) - startTimeStamp : duration;
                // Only the first statistics entry is kept, or the default when there is none.
                return p.GetDataStatistics(startTimeStamp, span, weightStatistics, statisticOption).FirstOrDefault();
            });
        }

        public void GoTo(long time)
        {
            Each((k, p) => p.GoTo(time));
        }

        public void GoTo(double position)
        {
            Each((k, p) => p.GoTo(position));
        }

        public void SetMapper(string mapper)
        {
            Each((k, p) => p.SetMapper(mapper));
        }

        public void SetSampleIncrement(long increment)
        {
            Each((k, p) => p.SetSampleIncrement(increment));
        }

        public void SetSampleIncrement(double increment)
        {
            Each((k, p) => p.SetSampleIncrement(increment));
        }

        /// <summary>
        /// With useRelativeTimes, each session's timestamps are given from that session's start.
        /// </summary>
        public Dictionary<CompositeSessionKey, ParameterValues> GetNextSamples(long endTime, bool useRelativeTimes = false)
        {
            return Collect(p =>
            {
                var values = p.GetNextSamples(endTime);
                // The start is the earliest known start time. With none known, times stay
                // absolute. Start 2000 and timestamp 2500 give 500.
                var start = useRelativeTimes ? p.GetStartTime().Values.Min() : null;
                if (start.HasValue && values.Timestamp != null)
                {
                    // The timestamps are changed in place in the returned values, up to
                    // SampleCount.
                    for (var i = 0; i < values.SampleCount; i++)
                    {
                        values.Timestamp[i] -= start.Value;
                    }
                }

                return values;
            });
        }

        public Dictionary<CompositeSessionKey, ParameterValues> GetPreviousSamples(long endTime)
        {
            return Collect(p => p.GetPreviousSamples(endTime));
        }

        public Dictionary<CompositeSessionKey, ParameterValues> GetPreviousSamples(int sampleCount)
        {
            return Collect(p => p.GetPreviousSamples(sampleCount));
        }

        public Dictionary<CompositeSessionKey, ParameterValues> GetNextSamples(int numberOfSamples)
        {
            return Collect(p => p.GetNextSamples(numberOfSamples));
        }

        public Dictionary<CompositeSessionKey, ParameterValues> GetNextData(long[] sampleTimestamps, SampleModeType sampleMode, bool interpolate)
        {
            return Collect(p => p.GetNextData(sampleTimestamps, sampleMode, interpolate));
        }

        public Dictionary<CompositeSessionKey, ParameterValues> GetNextData(long[] timestamps, bool interpolate)
        {
            return Collect(p => p.GetNextData(timestamps, interpolate));
        }

        public void Dispose()
        {
            // Handlers are removed before each access is disposed, so events raised during
            // disposal are not forwarded.
            foreach (var pda in pdas.Select(p => p.Value))
            {
                pda.Invalidated -= OnInvalidated;
                pda.UnderlyingDataSourceChanged -= OnUnderlyingDataSourceChanged;
                pda.Dispose();
            }

            // After this, reads and setters run on no accesses, and the keyed results are empty.
            pdas.Clear();
        }

        private delegate int SampleReader(ICompositeParameterDataAccess pda, ref double[] data, ref DataStatusType[] status, ref long[] time);

        /// <summary>
        /// This is the shared body of the array sample reads. size sets the minimum array length
        /// for every session.
        /// </summary>
        private int[] Samples(SampleReader read, int size, ref Dictionary<CompositeSessionKey, double[]> data,
            ref Dictionary<CompositeSessionKey, DataStatusType[]> status, ref Dictionary<CompositeSessionKey, long[]> time)
        {
            var d = Prepare(ref data, k => size);
            var s = Prepare(ref status, k => size);
            var t = Prepare(ref time, k => size);
            // counts[i] belongs to pdas[i].Key.
            var counts = new int[pdas.Count];
            executionService.Execute(i =>
            {
                var k = pdas[i].Key;
                var a = d[k]; var b = s[k]; var c = t[k];
                counts[i] = read(pdas[i].Value, ref a, ref b, ref c);
                Store(d, k, a); Store(s, k, b); Store(t, k, c);
            }, pdas.Count);
            return counts;
        }

        /// <summary>
        /// Makes sure the output dictionary holds an array of at least the requested size for each
        /// session read; arrays the caller passed in are kept when large enough.
        /// </summary>
        private Dictionary<CompositeSessionKey, T[]> Prepare<T>(ref Dictionary<CompositeSessionKey, T[]> values, Func<CompositeSessionKey, int> size,
            Func<CompositeSessionKey, bool> include = null)
        {
            // A null dictionary is replaced, and the caller's ref argument receives the new one.
            values ??= new Dictionary<CompositeSessionKey, T[]>();
            foreach (var key in pdas.Select(p => p.Key).Where(k => include == null || include(k)))
            {
                var length = size(key);
                // A large enough array is reused even when it is longer. If a caller passes 100
                // items for a request of 10, the array keeps 100, so use the counts rather than
                // the array length.
                if (!values.TryGetValue(key, out var array) || array == null || array.Length < length)
                {
                    values[key] = new T[length];
                }
            }

            return values;
        }

        private static void Store<T>(Dictionary<CompositeSessionKey, T> values, CompositeSessionKey key, T value)
        {
            // The lock is on the dictionary itself, so the write-backs within one call are
            // serialised.
            lock (values)
            {
                values[key] = value;
            }
        }

        private void Each(Action<CompositeSessionKey, ICompositeParameterDataAccess> action, Func<CompositeSessionKey, bool> include = null)
        {
            executionService.Execute(i =>
            {
                // Sessions rejected by include are skipped, and their output is left untouched.
                if (include == null || include(pdas[i].Key))
                {
                    action(pdas[i].Key, pdas[i].Value);
                }
            }, pdas.Count);
        }

        private Dictionary<CompositeSessionKey, T> Collect<T>(Func<ICompositeParameterDataAccess, T> read)
        {
            // Each index writes only its own slot, so the array needs no lock. The dictionary is
            // built afterwards, in pdas order.
            var results = new T[pdas.Count];
            executionService.Execute(i => results[i] = read(pdas[i].Value), pdas.Count);
            var collected = new Dictionary<CompositeSessionKey, T>();
            for (var i = 0; i < pdas.Count; i++)
            {
                collected[pdas[i].Key] = results[i];
            }

            return collected;
        }

        private void AddDifference(Dictionary<CompositeSessionKey, double[]> data, Dictionary<CompositeSessionKey, DataStatusType[]> status)
        {
            // There is no difference without the flag, a primary session, or primary data in this
            // result.
            if (!IsDifferencePda || primarySession == null || !data.TryGetValue(primarySession.Key, out var primary))
            {
                return;
            }

            // Only the first other session with data, in pdas order, is compared. Any further
            // sessions do not enter the difference.
            var compared = pdas.Select(p => p.Key).Where(k => k != primarySession.Key && data.ContainsKey(k)).ToList();
            if (compared.Count == 0)
            {
                return;
            }

            var other = data[compared[0]];
            // The difference covers the shorter array: primary [5, 7, 9] and other [1, 2] give [4,
            // 5].
            var length = Math.Min(primary.Length, other.Length);
            var difference = new double[length];
            for (var i = 0; i < length; i++)
            {
                difference[i] = primary[i] - other[i];
            }

            data[CompositeSessionKey.Empty] = difference;
            // The difference takes the primary's status, cut to the same length. The compared
            // session's status is not used.
            status[CompositeSessionKey.Empty] = status[primarySession.Key].Take(length).ToArray();
        }

        private void OnInvalidated(object sender, EventArgs e)
        {
            // The event is forwarded with the container as sender, so the original sender is not
            // passed on.
            Invalidated?.Invoke(this, e);
        }

        private void OnUnderlyingDataSourceChanged(object sender, EventArgs e)
        {
            UnderlyingDataSourceChanged?.Invoke(this, e);
        }
    }
}
