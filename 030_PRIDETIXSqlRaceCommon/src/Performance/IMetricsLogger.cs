/*
 * Contract for writing one named metric value with its description, groups and units, and for
 * configuring output from MetricsSettings.
 */
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Common.Performance
{
	interface IMetricsLogger
    {
        void LogData(string name, string description, List<string> groups, string units, double value);
        void ConfigureMetrics(MetricsSettings metricsSettings);
    }
}
