/*
 * Converts between Atlas time units and TimeSpan, describes the parameters, laps and sessions that
 * are loaded, and runs exports. Export picks the target file name, incrementing it when
 * auto-naming is on. For SqlRaceDb and Ssn2 it hands a settings object to the session export
 * service. For every other format, BuildData gathers each parameter's values, a formatter turns
 * them into a stream, and the stream is written to disk. Progress is pushed into the
 * ProgressReport: 1 at the start, 5 or 10 before the main work, up to 90 while parameters are
 * gathered, and 100 at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ActiproSoftware.Windows.Extensions;
using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Errors.Interfaces;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.ExportData.Components;
using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Formatters;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Plugins.ExportData.Model;
using SELNEVO.Core;
using ParameterDefinition = ZenteRix.Plugins.ExportData.Model.ParameterDefinition;

namespace ZenteRix.Plugins.ExportData.Service
{
    internal class ExportService : IExportService
    {
        /// <summary>
        /// Splits a file name into a lazily matched name, optional "_digits" groups and an optional
        /// extension; for "run_3.txt" the groups are "run", "_3" and ".txt".
        /// </summary>
        private const string AutoFileNamePattern = @"^(?<name>(?:\-|\w|\s|\.)*?)(?<num>[_]\d+)*\s*(?<ext>\.(\w|\s)*)*$";
        /// <summary>
        /// The number of Atlas time units in one millisecond; both conversion methods scale by it.
        /// </summary>
        private const int AtlasTimeMillisecondsResolution = 1000000;
        private readonly Regex autoFileNameRegex;
        private readonly ISessionExportService sessionExportService;

        public ExportService(ISessionExportService sessionExportService)
        {
            autoFileNameRegex = new Regex(AutoFileNamePattern, RegexOptions.Compiled);
            this.sessionExportService = sessionExportService;
        }

        public TimeSpan AtlasToSystemTime(long atlasTime)
        {
            // Integer division drops anything below a millisecond, so 1,500,000 units becomes 1
            // ms.
            return TimeSpan.FromMilliseconds(atlasTime / AtlasTimeMillisecondsResolution);
        }

        public ParameterDefinition[] AvailableParameters(ICompositeSessionController compositeSessionController)
        {
            // Parameters whose application name is "Session Details" (compared case-insensitively)
            // are left out. GroupDefinition falls back to the parameter's own identifier when it
            // has no group identifiers.
            return compositeSessionController.Parameters.Where(p => string.Compare(p.ApplicationName, "Session Details", StringComparison.CurrentCultureIgnoreCase) != 0).Select(p => new ParameterDefinition
            {
                ParameterDescription = p.Description,
                ParameterFormat = p.FormatString,
                ParameterName = p.Name,
                ParameterIdentifier = p.Identifier,
                ParameterGroup = p.ApplicationName,
                ParameterInterval = p.Interval,
                ParameterMax = p.Maximum,
                ParameterMin = p.Minimum,
                ParameterUnits = p.Units,
                GroupDefinition = p.GroupIdentifiers.FirstOrDefault() ?? p.Identifier
            }).ToArray();
        }

        public string DefaultFileName(ISession session, ExportFormatType format)
        {
            // SqlRaceDb yields an empty name. Every other format goes through
            // ExtensionForFormatType, which throws for any format missing from its switch.
            if (format == ExportFormatType.SqlRaceDb)
                return string.Empty;
            
            return session == null ? $"export{ExtensionForFormatType(format)}" : $"{session.Identifier}{ExtensionForFormatType(format)}";
        }

        public string Export(ExportSetting setting, ISession session, IParameterValuesProvider parameterValuesProvider, ref ProgressReport report)
        {
            report.Current = 0;
            report.Total = 100;
            report.UpdateCurrent(1);
            // Auto-incrementing applies only when a path was given; otherwise the path is used
            // exactly as set.
            string fileName = setting.FileAutoName && setting.FilePath.Length > 0 ? IncrementFileNameIfAlreadyExist(setting.FilePath) : setting.FilePath;
            
            var startTime = SystemToAtlasTime(setting.CustomStartTime);
            var endTime = SystemToAtlasTime(setting.CustomEndTime);

            if (setting.Format == ExportFormatType.SqlRaceDb || setting.Format == ExportFormatType.Ssn2)
            {
                var exportParameterList = CreateExportParameterList(setting,session);
                
                // In Custom lap mode a lap index is kept when the lap starts in [start, end), ends
                // in (start, end], or covers the whole range. With a 10–20 s range, laps of 5–12 s
                // and 8–25 s are kept, but a lap of 20–30 s is not. Other modes pass
                // SelectedLapNumbers through, custom times stay null, and ConsortiumId is 0 when
                // no consortium is set.
                var o = new ExportSettings
                {
                    ConnectionStringFrom = setting.ConnectionStringFrom,
                    ConnectionStringTo = setting.ConnectionStringTo,
                    SessionKey = new SessionKey(session.Source.SessionSummary.Key.ToString()),
                    FilePath = fileName,
                    ParametersToExport = exportParameterList,
                    LapsToExport = setting.LapMode == LapMode.Custom ? session.Source.Laps.Select((l, i) => new { Lap = l, Index = i }).Where(x => (x.Lap.StartTime >= startTime && x.Lap.StartTime < endTime) || (x.Lap.EndTime > startTime && x.Lap.EndTime <= endTime) || (x.Lap.StartTime <= startTime && x.Lap.EndTime >= endTime)).Select(x => x.Index).ToList() : setting.SelectedLapNumbers,
                    CustomStartTime = setting.LapMode == LapMode.Custom ? SystemToAtlasTime(setting.CustomStartTime) : null, 
                    CustomEndTime = setting.LapMode == LapMode.Custom ? SystemToAtlasTime(setting.CustomEndTime) : null, 
                    ExportEvents = setting.ExportEventsAndErrors,
                    ExportErrors = setting.ExportEventsAndErrors,
                    ExportMarkers = true,
                    ExportSessionConstants = true,
                    ConsortiumId = setting.Consortium?.Id ?? 0,
                    SessionIdentifier = session.Identifier
                };
                report.UpdateCurrent(5);
                // The service reports its own progress through the report's UpdateCurrent method.
                sessionExportService.Export(o, report.UpdateCurrent);
            }
            else
            {
                report.UpdateCurrent(10);
                // The formatter's default sample mode decides how BuildData samples every
                // parameter, and the finished stream is written in one go.
                IExportFormatter formatter = FormatterFactory.GetFormatter(setting);
                formatter.Data = BuildData(setting, session, parameterValuesProvider, formatter.DefaultSampleMode, ref report);
                WriteOnFile(fileName, formatter.GetStream());
            }
            report.UpdateCurrent(100);
            return fileName;
        }

        /// <summary>
        /// Returns the identifiers to export. Selected parameters that the session does not contain
        /// are dropped, or every session parameter is used when IncludeAllParameters is set. When
        /// events and errors are exported without IncludeAllParameters, each error definition's
        /// current and logged identifiers are added. The HashSet removes duplicates, and its order,
        /// not the selection order, decides the result order.
        /// </summary>
        internal List<string> CreateExportParameterList(ExportSetting setting, ISession session)
        {
            var parameters = new List<ParameterDefinition>();

            foreach (var selected in setting.SelectedParameters)
            {
                var param = session.Source.Parameters.FirstOrDefault(p => p.Identifier == selected.ParameterIdentifier);
                if (param != null)
                {
                    var newDef = new ParameterDefinition(param);
                    parameters.Add(newDef);
                }
            }
            IEnumerable<ParameterDefinition> paramsToExport = ((!setting.IncludeAllParameters) ? parameters : session.Source.Parameters.Select((IParameter p) => new ParameterDefinition(p)));
            HashSet<string> result = new HashSet<string>();
            foreach (ParameterDefinition item in paramsToExport)
            {
                result.Add(item.ParameterIdentifier);
            }

            if (setting.ExportEventsAndErrors && !setting.IncludeAllParameters)
            {
                foreach (IErrorDefinition item2 in session.Source.ErrorDefinitions)
                {
                    result.Add(item2.CurrentIdentifier);
                    result.Add(item2.LoggedIdentifier);
                }
            }
            return result.ToList();
        }

        /// <summary>
        /// Fetches each parameter over setting.Timing at the chosen sample rate and adds it to the
        /// export data. Parameters with a null identifier or no returned data are skipped but still
        /// advance progress.
        /// </summary>
        private ExportingData BuildData(ExportSetting setting, ISession session, IParameterValuesProvider parameterValuesProvider, SampleMode sampleMode, ref ProgressReport report)
        {
            var data = new ExportingData
            {
                TimeType = setting.TimeColumn,
                ParameterTitleType = setting.ParameterTitle,
                ExportParameterUnits = setting.ExportParameterUnits
            };
            long startTime = SystemToAtlasTime(setting.Timing.Start);
            long endTime = SystemToAtlasTime(setting.Timing.End);
            uint sampleRate = setting.SampleRate;
            var timestampAssigned = false;
            var info = new ExportInfo
            {
                Description = setting.Description,
                Start = setting.Timing.Start,
                End = setting.Timing.End,
                Length = setting.Timing.Length,
                Rate = setting.SampleRate
            };
            data.Info = info;
            var paramsToExport = setting.IncludeAllParameters
                            ? session.Source.Parameters.Select(p => new ParameterDefinition(p)).ToList()
                            : setting.SelectedParameters.ToList();

            var tmpReport = report.Current;
            var count = paramsToExport.Count;
            var tmpReportVal = tmpReport;
            var i = 1;
            foreach (var parameter in paramsToExport)
            {
                if (parameter.ParameterIdentifier != null)
                {
                    var parameterResultData = parameterValuesProvider.GetData(parameter.ParameterIdentifier, startTime, endTime, sampleRate, sampleMode);
                    if (parameterResultData != null)
                    {
                        data.AddParameter(parameterResultData, parameter);
                        if (!timestampAssigned)
                        {
                            // Only the first parameter that returns data sets the shared timestamp
                            // column and the sample count; later parameters are assumed to line up
                            // with it.
                            var timestamps = ConvertTimestamp(parameterResultData.Timestamps, setting.TimeColumn, setting.Format);
                            data.Timestamps = timestamps;
                            timestampAssigned = true;
                            data.Info.Samples = data.Timestamps.Length;
                        }
                    }
                }

                // Maps progress into 10–90. With four parameters the steps are 30, 50, 70 and 90.
                // It is only sent when it rises, and an empty list never reaches this division.
                var tmp = 10 + (i++ * 80) / count;
                if (tmp > tmpReportVal)
                {
                    report.UpdateCurrent(tmp);
                    tmpReportVal = tmp;
                }
            }

            return data;
        }

        public string ExtensionForFormatType(ExportFormatType value)
        {
            switch (value)
            {
                case ExportFormatType.Text:
                    return ".txt";
                case ExportFormatType.Matlab1D:
                case ExportFormatType.Matlab2D:
                    return ".mat";

                case ExportFormatType.Ssn2:
                    return ".ssn2";

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// A null controller gives an empty list, and a lap without an end time gets an end of
        /// zero.
        /// </summary>
        public IEnumerable<Lap> LoadedLaps(ICompositeSessionController compositeSessionController)
        {
            if (compositeSessionController == null)
                return new List<Lap>();

            // The index is captured by the lambda; the query is materialised once so indices
            // always start at zero.
            var index = 0;
            return compositeSessionController.Laps.Select(l => new Lap
            {
                Index = index++,
                Name = l.Name,
                IsSignificant = l.IsSignificantLap,
                IsFastest = l.IsFastest,
                Timing = new TimeBase
                {
                    Definition = TimebaseDefinition.TimeOfDay,
                    Start = AtlasToSystemTime(l.StartTime),
                    End = AtlasToSystemTime(l.EndTime.GetValueOrDefault())
                }
            }).ToList();
        }

        /// <summary>
        /// Produces one Session per composite session, each paired with the key of the container it
        /// belongs to.
        /// </summary>
        public Session[] LoadedSessions(ISessionService sessionService)
        {
            return sessionService.CompositeSessionContainerControllers
                .SelectMany(c => c.CompositeSessions, (c, s) => new Session(s, c.Key)).ToArray();
        }

        /// <summary>
        /// Returns the text before the first colon, or the whole identifier when it has no colon.
        /// </summary>
        public static string ParameterNameFromIdentifier(string identifier)
        {
            return identifier.Split(':')[0];
        }

        public long SystemToAtlasTime(TimeSpan time)
        {
            // The cast truncates before scaling, so 1.5 ms becomes 1 ms and then 1,000,000 units.
            return (long)time.TotalMilliseconds * AtlasTimeMillisecondsResolution;
        }

        /// <summary>
        /// The range runs from the start of startLap to the end of endLap, and a missing end
        /// becomes 0.
        /// </summary>
        public Tuple<long, long> TimeFromLap(ICompositeSessionController compositeSessionController, ZenteRix.Api.Data.ILap startLap, ZenteRix.Api.Data.ILap endLap)
        {
            var start = startLap.StartTime;
            var end = endLap.EndTime.GetValueOrDefault();
            return Tuple.Create(start, end);
        }

        public Tuple<long, long> TimeFromLap(ICompositeSessionController compositeSessionController, ZenteRix.Api.Data.ILap lap)
        {
            var start = lap.StartTime;
            var end = lap.EndTime.GetValueOrDefault();
            return Tuple.Create(start, end);
        }

        /// <summary>
        /// Keeps incrementing until neither the name nor a matching "-partial" file exists; if
        /// "a.txt" and "a_1.txt" exist, the result is "a_2.txt".
        /// </summary>
        private string IncrementFileNameIfAlreadyExist(string filePath)
        {
            var directoryPath = Path.GetDirectoryName(filePath);
            var fileName = Path.GetFileName(filePath);
            var newFilePath = filePath;

            while (File.Exists(newFilePath) || File.Exists(newFilePath + "-partial"))
            {
                fileName = IncrementedFileName(fileName);
                newFilePath = Path.Combine(directoryPath, fileName);
            }

            return newFilePath;
        }

        /// <summary>
        /// Time-of-day columns stay in raw Atlas units for Matlab2D and become whole milliseconds
        /// otherwise. Into-export columns are offsets from the first sample, so 5,000,000 and
        /// 7,000,000 give 0 and 2. Those cases need at least one timestamp.
        /// </summary>
        private long[] ConvertTimestamp(long[] timestamp, TimeType timeColumn, ExportFormatType formatType)
        {
            switch (timeColumn)
            {
                case TimeType.TimeOfDay:
                case TimeType.SecondsIntoDay:
                    if (formatType == ExportFormatType.Matlab2D)
                        return timestamp;
                    return timestamp.Select(t => (long)AtlasToSystemTime(t).TotalMilliseconds).ToArray();

                case TimeType.TimeIntoExport:
                case TimeType.SecondsIntoExport:
                    var baseTime = timestamp[0];
                    return timestamp.Select(t => (long)AtlasToSystemTime(t - baseTime).TotalMilliseconds).ToArray();

                case TimeType.SampleNumber:
                    return timestamp.Select((t, i) => (long)i).ToArray();

                case TimeType.None:
                    return timestamp.Select(t => (long)0).ToArray();

                default:
                    throw new NotImplementedException();
            }
        }

        internal string IncrementedFileName(string fileName)
        {
            var match = autoFileNameRegex.Match(fileName);
            string result;
            if (match.Groups["num"].Success)
            {
                // The group always holds digits after the underscore is removed, so "log_9.csv"
                // becomes "log_10.csv"; without a number the result is "log_1.csv".
                int.TryParse(match.Groups["num"].Value.Replace("_", ""), out var numeric);
                numeric++;
                result = $"{match.Groups["name"].Value}_{numeric}{match.Groups["ext"].Value}";
            }
            else
                result = $"{match.Groups["name"].Value}_{1}{match.Groups["ext"].Value}";

            return result;
        }

        /// <summary>
        /// File.Create replaces any existing file, and the whole buffer is copied out with ToArray
        /// before it is written.
        /// </summary>
        private static void WriteOnFile(string filePath, MemoryStream contentStream)
        {
            using (var fileStream = File.Create(filePath))
            {
                var contentByteArray = contentStream.ToArray();
                fileStream.Write(contentByteArray, 0, contentByteArray.Length);
            }
        }

        /// <summary>
        /// Passes the connection string straight to the session export service.
        /// </summary>
        public string GetDatabaseVersion(string connectionString)
        {
            return sessionExportService.GetDatabaseVersion(connectionString);
        }
    }
}
