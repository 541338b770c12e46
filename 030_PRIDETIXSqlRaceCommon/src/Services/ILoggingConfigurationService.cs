/*
 * Contract for loading and saving log-file settings; InheritedExport registers each implementing
 * class as a MEF export of this interface.
 */
using System.ComponentModel.Composition;
using PRIDETIX.SqlRace.Common.ConfigurationStore;

namespace PRIDETIX.SqlRace.Common.Services
{
    [InheritedExport]
    internal interface ILoggingConfigurationService
    {
        LoggingSettings GetLogFileSettings();
        void SaveLogFileSettings(LoggingSettings loggingSettings);
    }
}
