/*
 * Relative endpoint names for each automation service contract, plus a lookup that reads
 * AutomationServiceAttribute off a contract type. Contracts such as IAlarmsService pass these
 * constants to that attribute, so GetAddress<IAlarmsService>() yields the address built from
 * AlarmsServiceAddress.
 */
using System;
using System.Reflection;

namespace ZenteRix.Automation.Api.Constants
{
    public static class AutomationServices
    {
        public const string AlarmsServiceAddress = "Alarms";
        public const string ApplicationServiceAddress = "Application";
        public const string DiagnosticsServiceAddress = "Diagnostics";
        public const string DialogProviderServiceAddress = "Dialogs";
        public const string DisplayServiceAddress = "Display";
        public const string NumericDisplayServiceAddress = "NumericDisplay";
        public const string SummaryDisplayServiceAddress = "SummaryDisplay";
        public const string PageServiceAddress = "Page";
        public const string ParameterDataAccessServiceAddress = "ParameterDataAccess";
        public const string RecorderServiceAddress = "Recorder";
        public const string SessionServiceAddress = "Session";
        public const string SetServiceAddress = "Set";
        public const string TimeBaseServiceAddress = "TimeBase";
        public const string TracerServiceAddress = "Tracing";
        public const string UpdateLoopStatisticsServiceAddress = "UpdateLoopStatistics";
        public const string WaveformDisplayServiceAddress = "WaveformDisplay";
        public const string WorkbookServiceAddress = "Workbook";
        public const string MetadataExchangeServiceAddress = "mex";
        public const string DataSourceServiceAddress = "DataSource";

        public static string GetAddress<TAutomationService>()
        {
            // A type without the attribute yields String.Empty rather than null or an exception. A
            // caller therefore cannot tell a missing attribute from an empty address, and must
            // check for an empty result before using it.
            var attribute = typeof(TAutomationService).GetCustomAttribute<AutomationServiceAttribute>(true);
            return attribute != null ? attribute.Address : String.Empty;
        }
    }
}
