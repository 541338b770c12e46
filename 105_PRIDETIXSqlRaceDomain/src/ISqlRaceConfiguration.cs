/*
 * Internal settings: logger level, switches for metrics logging and background metrics processing,
 * and the metrics logger endpoint.
 */
using System.Net;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Domain
{
    internal interface ISqlRaceConfiguration
    {
        LoggerEventType LoggerLevel { get; }
        bool EnableMetricsLogging { get; }
        IPEndPoint MetricsLoggerIPEndPoint { get; }
        bool EnableBackgroundMetricsProcessing { get; }        
    }
}
