using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Enumerators;
using SELNEVO.Core;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Search;
using IParameter = ZenteRix.Api.Data.Parameters.IParameter;

namespace ZenteRix.Client.Platform.Data.Parameters
{
    /// <summary>
    /// A parameter of a composite session held only in memory: its samples (double values in time order, one a
    /// timestamp: a sample added at a time already held replaces it) are added and cleared by the program.
    /// </summary>
    public sealed class TransientParameter : IParameter, IParameterSetSearch
    {
        private readonly object sync = new object();
        private readonly List<long> timestamps = new List<long>();
        private readonly List<double> values = new List<double>();

        public TransientParameter(string identifier, string name, string description, IEnumerable<string> groups, double minimum, double maximum,
            CompositeSessionKey compositeSessionKey)
        {
            Identifier = identifier;
            Name = name;
            Description = description;
            Groups = (groups ?? Enumerable.Empty<string>()).ToList();
            Minimum = minimum;
            Maximum = maximum;
            CompositeSessionKey = compositeSessionKey;
        }

        public IReadOnlyList<string> Groups { get; }

        public Guid InstanceIdentifier { get; } = Guid.NewGuid();

        public string Identifier { get; }

        public string Name { get; }

        public string Description { get; }

        public string Units => string.Empty;

        /// <summary>
        /// The first of its groups.
        /// </summary>
        public string ApplicationName => Groups.FirstOrDefault() ?? string.Empty;

        public bool IsFunction => false;

        public bool IsSlowRow => false;

        public bool IsVirtual => false;

        public bool ShowInBrowser => true;

        public IEnumerable<IParameter> Parameters => new IParameter[] { this };

        IReadOnlyList<IParameter> IParameterSetSearch.Parameters => new IParameter[] { this };

        /// <summary>
        /// Its name (what quick access adds to a display by).
        /// </summary>
        public string SearchName => Name;

        public string SearchNameLowerCase => Name.ToLower();

        public int SearchNameLength => Name.Length;

        public string SearchApplicationGroup => ApplicationName;

        public string FormatString => null;

        public string DataType => PRIDETIX.SqlRace.Enumerators.DataType.Double64Bit.ToString();

        public string DataSource => null;

        public string DataBitMask => null;

        public string ErrorBitMask => null;

        public double Minimum { get; }

        public double Maximum { get; }

        /// <summary>
        /// The rate (Hz) of the widest gap between its samples; 0 with fewer than two.
        /// </summary>
        public double MinimumFrequency => Frequency(gaps => gaps.Max());

        /// <summary>
        /// The rate (Hz) of the narrowest gap between its samples; 0 with fewer than two.
        /// </summary>
        public double MaximumFrequency => Frequency(gaps => gaps.Min());

        public IConversion Conversion => null;

        /// <summary>
        /// The narrowest gap between its samples (nanoseconds); 0 with fewer than two.
        /// </summary>
        public long Interval => MaximumFrequency > 0 ? (long)Math.Round(1e9 / MaximumFrequency) : 0;

        public IReadOnlyList<string> GroupIdentifiers => Groups;

        public CompositeSessionKey CompositeSessionKey { get; set; }

        public void AddSamples(IReadOnlyList<long> sampleTimestamps, IReadOnlyList<double> sampleValues)
        {
            lock (sync)
            {
                for (var i = 0; i < sampleTimestamps.Count; i++)
                {
                    var index = timestamps.BinarySearch(sampleTimestamps[i]);
                    if (index >= 0)
                    {
                        values[index] = sampleValues[i];
                        continue;
                    }

                    timestamps.Insert(~index, sampleTimestamps[i]);
                    values.Insert(~index, sampleValues[i]);
                }
            }
        }

        public void ClearSamples()
        {
            lock (sync)
            {
                timestamps.Clear();
                values.Clear();
            }
        }

        /// <summary>
        /// A copy of its samples, in time order.
        /// </summary>
        public (long[] timestamps, double[] values) GetSamples()
        {
            lock (sync)
            {
                return (timestamps.ToArray(), values.ToArray());
            }
        }

        private double Frequency(Func<IEnumerable<long>, long> pick)
        {
            var (times, _) = GetSamples();
            if (times.Length < 2)
            {
                return 0;
            }

            var gap = pick(times.Skip(1).Select((t, i) => t - times[i]));
            return gap > 0 ? 1e9 / gap : 0;
        }
    }
}
