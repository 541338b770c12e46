/*
 * Turns alarm events into text lines and appends them in batches to a log file in the alarm
 * folder. Each public Log overload formats its input and then calls the timestamp overload. That
 * overload pushes a (message, time, epoch) tuple onto the batching base class, which was built
 * with a one-second TimeSpan. OnProcess later receives the queued tuples and writes each one to
 * the file, prefixed by its time rendered against the session epoch. Live runs produce no start or
 * finish lines.
 */
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Properties;
using ZenteRix.Plugins.Alarm.Signal;
using ZenteRix.Api;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Work;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZenteRix.Plugins.Alarm.Services
{
    internal sealed class AlarmLogService : BatchProcessingUpdateableBase<(string Message, long TimeNs, DateTime? SessionEpoch)>, IAlarmLogService
    {
        private readonly IAlarmConfigurationService alarmConfigurationService;

        private readonly IFileSystemProvider fileSystemProvider;

        private readonly ISessionService sessionService;

        /// <summary>
        /// Recomputed on every access, so a change to AlarmFolderLocation applies to the next
        /// write.
        /// </summary>
        private string LogFileLocation => Path.Combine(alarmConfigurationService.AlarmFolderLocation, Resources.LogFileName);

        public AlarmLogService(IComponentResolver componentResolver, IAlarmConfigurationService alarmConfigurationService, IFileSystemProvider fileSystemProvider, ISessionService sessionService)
            : base(componentResolver, TimeSpan.FromSeconds(1.0), null)
        {
            this.alarmConfigurationService = alarmConfigurationService;
            this.fileSystemProvider = fileSystemProvider;
            this.sessionService = sessionService;
        }

        /// <summary>
        /// Only definitions with Log set produce output. Each trigger writes two lines with the
        /// same timestamp, the primary condition first and then the secondary.
        /// </summary>
        public void Log(AlarmTriggeredData signalData)
        {
            if (signalData.AlarmDefinition.Log)
            {
                AlarmCondition primaryCondition = signalData.AlarmDefinition.PrimaryCondition;
                AlarmCondition secondaryCondition = signalData.AlarmDefinition.SecondaryCondition;
                string primaryLine = FormatAlarmCondition(primaryCondition);
                string secondaryLine = FormatAlarmCondition(secondaryCondition);
                Log(signalData.TimeNs, signalData.SessionEpoch, primaryLine ?? "");
                Log(signalData.TimeNs, signalData.SessionEpoch, secondaryLine ?? "");
            }
        }

        /// <summary>
        /// Chooses a template by run method. Live returns without logging, and any other unlisted
        /// value throws. The set and session names are found by matching instance identifiers among
        /// the session service's controllers, and each failed lookup falls back to an "Unknown"
        /// text.
        /// </summary>
        public void Log(AlarmRunFinishedData data)
        {
            string format;
            switch (data.AlarmSession.AlarmRunMethod)
            {
                case AlarmRunMethod.FromCursorToEnd:
                    format = "Run {0} from cursor to end finished. {1}, {2}";
                    break;
                case AlarmRunMethod.CurrentTimeBase:
                    format = "Run {0} for current timebase finished. {1}, {2}";
                    break;
                case AlarmRunMethod.Session:
                    format = "Run {0} for session finished. {1}, {2}";
                    break;
                case AlarmRunMethod.Live:
                    return;
                case AlarmRunMethod.SessionLoad:
                    format = "Run {0} for session load finished. {1}, {2}";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("AlarmRunMethod", data.AlarmSession.AlarmRunMethod, null);
            }
            ICompositeSessionContainerController compositeSessionContainerController = sessionService.CompositeSessionContainerControllers.FirstOrDefault((ICompositeSessionContainerController x) => x.InstanceIdentifier == data.AlarmSession.CompositeSessionContainerIdentifier);
            ICompositeSessionController compositeSessionController = compositeSessionContainerController?.CompositeSessions.FirstOrDefault((ICompositeSessionController x) => x.InstanceIdentifier == data.AlarmSession.CompositeSessionIdentifier);
            Log(data.TimeNs, data.SessionEpoch, string.Format(format, data.AlarmSession.AlarmInfo?.AlarmDefinition?.Name ?? "Unknown Alarm", compositeSessionContainerController?.DisplayName ?? "Unknown set", compositeSessionController?.Identifier ?? "Unknown session"));
        }

        /// <summary>
        /// Uses the same templates as the finished overload, but takes the alarm, set and session
        /// display names directly from the data instead of looking them up.
        /// </summary>
        public void Log(AlarmRunStartedData data)
        {
            string format;
            switch (data.Method)
            {
                case AlarmRunMethod.FromCursorToEnd:
                    format = "Run {0} from cursor to end started. {1}, {2}";
                    break;
                case AlarmRunMethod.CurrentTimeBase:
                    format = "Run {0} for current timebase started. {1}, {2}";
                    break;
                case AlarmRunMethod.Session:
                    format = "Run {0} for session started. {1}, {2}";
                    break;
                case AlarmRunMethod.Live:
                    return;
                case AlarmRunMethod.SessionLoad:
                    format = "Run {0} for session load started. {1}, {2}";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Method", data.Method, null);
            }
            Log(data.TimeNs, data.SessionEpoch, string.Format(format, data.AlarmDisplayName, data.SetDisplayName, data.SessionDisplayName));
        }

        /// <summary>
        /// Only enqueues the line, so it is not yet on disk when this method returns.
        /// </summary>
        public void Log(long timestamp, DateTime? sessionEpoch, string message)
        {
            Push((message, timestamp, sessionEpoch));
        }

        /// <summary>
        /// Opens the file in append mode with FileShare.None separately for each item. Both the
        /// stream and the writer are disposed before the next item, so each line is written out and
        /// the file closed between items.
        /// </summary>
        protected override void OnProcess(IReadOnlyList<(string Message, long TimeNs, DateTime? SessionEpoch)> batch)
        {
            foreach (var item in batch)
            {
                var message = item.Message;
                long timeNs = item.TimeNs;
                DateTime? sessionEpoch = item.SessionEpoch;
                using IFileStreamAdapter fileStreamAdapter = fileSystemProvider.OpenFileOrCreate(LogFileLocation, FileMode.Append, FileAccess.Write, FileShare.None);
                using StreamWriter streamWriter = new StreamWriter(fileStreamAdapter.Stream);
                // Each line reads as the time text, then " - ", then the message.
                streamWriter.WriteLine(timeNs.ToTimeString(sessionEpoch, 3) + " - " + message);
            }
        }

        /// <summary>
        /// Builds "parameter operator value", where the operator text comes from GetDescription on
        /// OperatorType. Example: parameter "Speed" with value 100 gives "Speed", the operator
        /// description and "100", separated by spaces.
        /// </summary>
        private static string FormatAlarmCondition(AlarmCondition alarmCondition)
        {
            return $"{alarmCondition.ParameterName} {alarmCondition.OperatorType.GetDescription()} {alarmCondition.Value}";
        }
    }
}
