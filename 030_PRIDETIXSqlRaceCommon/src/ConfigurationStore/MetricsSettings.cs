/*
 * Holds the metrics settings: a metrics on/off flag, an external endpoint kept as IP text and port
 * text, a database connection string, a recorder-metrics flag and the Prometheus exposure options.
 * Instances are built in three ways: from a stored Setting list through Populate, from explicit
 * values through the internal constructors, or empty through the public parameterless one.
 * GetSettings writes the current values back out under the same key names that Populate matches.
 * MetricsSettingsChangedEvent, declared at the end, carries an instance to subscribers.
 */
using System.Collections.Generic;
using System.Net;
using PRIDETIX.SqlRace.Common.ConfigurationStore;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
	/// <summary>
	/// Represents the configurable settings for SQLRacePM metrics
	/// </summary>
	public class MetricsSettings : IMetricsSettings
	{
        /// <summary>
        /// Leaves every property at its type default, so strings are null and flags are false. This
        /// includes PrometheusMetricsPort, which only the other constructors and Populate fill with
        /// the default port.
        /// </summary>
        public MetricsSettings()
        {
        }


        /// <summary>
        /// This is a mutable static, so the fallback port text used by the constructors and by
        /// Populate is whatever this field holds at that moment. With 9501 it gives "9501".
        /// </summary>
        public static int DefaultPrometheusPort = 9501;

        internal const string EncryptionKey = "<metrics-settings-encryption-key>"; // Changing this will prevent existing configuration data from being read.
		internal const string Name = "MetricsOptions";
		/// <summary>
		/// These private names are the keys Populate switches on and GetSettings writes. Renaming
		/// one stops any value stored under the old key from loading.
		/// </summary>
		const string MetricsDatabaseConnection = "MetricsDatabaseConnection";
		const string MetricsPortNumber = "MetricsPortNumber";
		const string EnableMetrics = "EnableMetrics";
        const string ExternalMetrics = "ExternalMetrics";
        const string MetricsIpAddress = "MetricsIpAddress";
        const string RecorderMetrics = "RecorderMetrics";
        public const string PrometheusEnabled = "PrometheusMetricsEnabled";
        public const string PrometheusPort = "PrometheusMetricsPort";

        /// <summary>
        /// Starts from type defaults, so a setting that is missing from the list leaves its
        /// property null or false.
        /// </summary>
        internal MetricsSettings(List<Setting> settings)
		{
			Populate(settings);
		}

        internal MetricsSettings(bool metricsEnabled, bool recorderMetricsEnabled, bool useExternalMetrics, IPEndPoint endPoint, 
            string connectionString, 
            bool prometheusMetricsEnabled, string prometheusPort)
		{
			// A null endpoint yields empty strings for both the port and the address. The port is
			// formatted with the invariant culture, so port 8080 gives "8080" whatever the
			// machine's locale.
			var portNumber = endPoint == null ? string.Empty : endPoint.Port.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var ipAddress = endPoint == null ? string.Empty : endPoint.Address.ToString();
            PortNumber = portNumber;
            IpAddress = ipAddress;
			Enabled = metricsEnabled;
            RecorderMetricsEnabled = recorderMetricsEnabled;
            UseExternalMetrics = useExternalMetrics;
            ConnectionString = connectionString;
            PrometheusMetricsEnabled = prometheusMetricsEnabled;
            // Null or empty text falls back to the default port text, so "" becomes "9501".
            PrometheusMetricsPort = string.IsNullOrEmpty(prometheusPort) ? DefaultPrometheusPort.ToString() : prometheusPort;
		}

        /// <summary>
        /// Takes the address and port already as text and assigns them without parsing or checking.
        /// </summary>
        internal MetricsSettings(bool metricsEnabled, bool useExternalMetrics, string ipAddress, string portNumber, string connectionString, 
            bool prometheusMetricsEnabled, string prometheusPort)
        {
            PortNumber = portNumber;
            IpAddress = ipAddress;
            Enabled = metricsEnabled;
            UseExternalMetrics = useExternalMetrics;
            ConnectionString = connectionString;
            PrometheusMetricsEnabled = prometheusMetricsEnabled;
            PrometheusMetricsPort = string.IsNullOrEmpty(prometheusPort) ? DefaultPrometheusPort.ToString() : prometheusPort;
        }

        public string IpAddress { get; private set; }

		public string ConnectionString { get; private set;}
		public string PortNumber { get; private set; }
		public bool Enabled { get; private set; }

        /// <summary>
        /// This explicit interface member lets callers holding IMetricsSettings switch Enabled,
        /// while the public property stays read-only outside the class.
        /// </summary>
        bool IMetricsSettings.Enabled { get => Enabled; set => Enabled = value; }

        public bool RecorderMetricsEnabled { get; private set; }

        public bool UseExternalMetrics { get; private set; }

        public bool PrometheusMetricsEnabled { get; private set; }

        public string PrometheusMetricsPort { get; private set; }

		private void Populate(List<Setting> settings)
		{
			if (settings == null)
			{
				return;
			}

			// Each matching entry overwrites its property, so with duplicate names the last one
			// wins. Names with no matching case are ignored. The casts need the boxed value to be
			// a string for text keys and a bool for flags, or they throw.
			foreach (var setting in settings)
			{
                switch (setting.Name)
                {
                    case MetricsPortNumber: PortNumber = (string)setting.Value;
                        break;
                    case MetricsIpAddress: IpAddress = (string)setting.Value;
                        break;
                    case MetricsDatabaseConnection: ConnectionString = (string)setting.Value;
                        break;
                    case EnableMetrics: Enabled = (bool)setting.Value;
                        break;
					case ExternalMetrics: UseExternalMetrics = (bool)setting.Value;
                        break;
                    case RecorderMetrics: RecorderMetricsEnabled = (bool)setting.Value;
                        break;
                    case PrometheusEnabled: PrometheusMetricsEnabled = (bool)setting.Value;
                        break;
                    // Unlike the other keys, a null or empty stored port is replaced with the
                    // default at load time.
                    case PrometheusPort:
                        PrometheusMetricsPort = (string)setting.Value;
                        if (string.IsNullOrEmpty(PrometheusMetricsPort))
                        {
                            PrometheusMetricsPort = DefaultPrometheusPort.ToString();
                        }
                        break;
				}
            }
        }

		internal List<Setting> GetSettings()
		{
			// The capacity of 8 matches the eight entries. The string Setting constructor turns
			// null into an empty string, so a null ConnectionString, PortNumber or IpAddress reads
			// back as empty.
			return new List<Setting>(8)
					{
						new Setting(EnableMetrics, EnableMetrics, Enabled, false),
						new Setting(ExternalMetrics, ExternalMetrics, UseExternalMetrics, false),
						new Setting(MetricsPortNumber, MetricsPortNumber, PortNumber, false),
						new Setting(MetricsIpAddress, MetricsIpAddress, IpAddress, false),
						new Setting(MetricsDatabaseConnection, MetricsDatabaseConnection, ConnectionString, false),
                        new Setting(RecorderMetrics, RecorderMetrics, RecorderMetricsEnabled, false),
                        new Setting(PrometheusEnabled, PrometheusEnabled, PrometheusMetricsEnabled, false),
                        new Setting(PrometheusPort, PrometheusPort, PrometheusMetricsPort, false)
                    };
		}

        /// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="System.String" /> that represents this instance.</returns>
		public override string ToString()
		{
            return string.Format("IpAddress: {0}, ConnectionString: {1}, PortNumber: {2}, Enabled: {3}, UseExternalMetrics: {4}, Prometheus Enabled: {5}, Prometheus Port: {6}", IpAddress, ConnectionString, PortNumber, Enabled, UseExternalMetrics, PrometheusMetricsEnabled, PrometheusMetricsPort);
		}
	}

    /// <summary>
    /// Simple event fired to other components when metric settings are updated.
    /// </summary>
    public class MetricsSettingsChangedEvent : Events.CompositePresentationEvent<MetricsSettings>
    {
    }
}
