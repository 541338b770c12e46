using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using SELNEVO.Core;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Search;
using IParameter = ZenteRix.Api.Data.Parameters.IParameter;

namespace ZenteRix.Client.Platform.Data.Parameters
{
    /// <summary>
    /// <see cref="IParameter"/> over a parameter of a loaded SQL Race session: its channel tells its data type,
    /// source and rate, its conversion the format (and the units where it has none); a parameter is a parameter set of itself.
    /// </summary>
    public sealed class SqlRaceParameter : IParameter, IParameterSetSearch
    {
        private readonly Session session;
        private readonly Lazy<(double minimum, double maximum)> frequencies;

        public SqlRaceParameter(ParameterBase parameter, Session session, CompositeSessionKey compositeSessionKey)
        {
            Parameter = parameter;
            this.session = session;
            CompositeSessionKey = compositeSessionKey;
            // No conversion name means no lookup and a null Conversion; a lookup that finds
            // nothing is also null.
            var conversion = string.IsNullOrEmpty(parameter.ConversionFunctionName) ? null : session.GetConversion(parameter.ConversionFunctionName);
            Conversion = conversion == null ? null : new SqlRaceConversion(conversion);
            // Frequencies are read once, on first use, through a data access disposed right after;
            // later reads return the cached pair.
            frequencies = new Lazy<(double, double)>(ReadFrequencies);
        }

        public ParameterBase Parameter { get; }

        /// <summary>
        /// A new identifier for each wrapper, so two wrappers of one parameter differ.
        /// </summary>
        public Guid InstanceIdentifier { get; } = Guid.NewGuid();

        public string Identifier => Parameter.Identifier;

        public string Name => Parameter.Name;

        public string Description => Parameter.Description;

        /// <summary>
        /// The parameter's own units, else its conversion's.
        /// </summary>
        public string Units => string.IsNullOrEmpty(Parameter.Unit) ? (Conversion as SqlRaceConversion)?.Conversion.Units : Parameter.Unit;

        public string ApplicationName => Parameter.ApplicationName;

        public bool IsFunction => Parameter is IFunctionParameter;

        /// <summary>
        /// Only the first channel is consulted; parameters without channels give false here, null
        /// for data type and source, and 0 for the interval.
        /// </summary>
        public bool IsSlowRow => FirstChannel?.DataSource == ChannelDataSourceType.RowData;

        public bool IsVirtual => Parameter is VirtualParameter;

        public bool ShowInBrowser => Parameter.ShowInBrowser;

        public IEnumerable<IParameter> Parameters => new IParameter[] { this };

        IReadOnlyList<IParameter> IParameterSetSearch.Parameters => new IParameter[] { this };

        /// <summary>
        /// Its name (what quick access adds to a display by).
        /// </summary>
        public string SearchName => Name;

        /// <summary>
        /// ToLower uses the current culture.
        /// </summary>
        public string SearchNameLowerCase => Name.ToLower();

        public int SearchNameLength => Name.Length;

        public string SearchApplicationGroup => ApplicationName;

        public string FormatString => string.IsNullOrEmpty(Parameter.FormatOverride)
            ? (Conversion as SqlRaceConversion)?.Conversion.FormatString
            : Parameter.FormatOverride;

        public string DataType => FirstChannel?.DataType.ToString();

        public string DataSource => FirstChannel?.DataSource.ToString();

        /// <summary>
        /// The masks are shown as upper-case hex with no prefix, so 255 gives "FF".
        /// </summary>
        public string DataBitMask => Parameter.DataBitMask.ToString("X", CultureInfo.InvariantCulture);

        public string ErrorBitMask => Parameter.ErrorBitmask.ToString("X", CultureInfo.InvariantCulture);

        public double Minimum => Parameter.MinimumValue;

        public double Maximum => Parameter.MaximumValue;

        public double MinimumFrequency => frequencies.Value.minimum;

        public double MaximumFrequency => frequencies.Value.maximum;

        public IConversion Conversion { get; }

        public long Interval => FirstChannel?.Interval ?? 0;

        /// <summary>
        /// An empty list stands in for missing group identifiers.
        /// </summary>
        public IReadOnlyList<string> GroupIdentifiers => Parameter.GroupIdentifiers ?? new List<string>();

        public CompositeSessionKey CompositeSessionKey { get; set; }

        private IChannel FirstChannel => (Parameter as ChannelBasedParameter)?.Channels.FirstOrDefault();

        private (double, double) ReadFrequencies()
        {
            using (var pda = session.CreateParameterDataAccess(Parameter.Identifier))
            {
                return (pda.GetMinimumFrequency(), pda.GetMaximumFrequency());
            }
        }
    }
}
