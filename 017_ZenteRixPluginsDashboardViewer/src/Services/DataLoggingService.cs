/*
 * Logs live dashboard parameter values to a comma-separated file while running. Start opens a new
 * time-stamped file and queues three header rows. Each Write call then builds one row with a time
 * stamp and every session's value for every column. Rows go into a blocking queue, either directly
 * or through a rate-limiting throttle that the dashboard service can pause, resume and retime
 * through its events. A timer drains the queue to the text writer every 2.5 seconds under a lock,
 * and Stop does a final drain before closing the file. Start must run before Write, because
 * WriteHeaders fills the column list that Write depends on.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Timers;
using ZenteRix.Platform.Properties;
using ZenteRix.Plugins.Dashboard.Viewer.Extensions;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Adapters;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.Dashboard.Viewer.Services
{
    internal sealed class DataLoggingService : DisposableBase, IDataLoggingService
    {
        private const int WriteIntervalMs = 2500;
        private const string LogFileExtension = ".dvl";
        private const string Delimiter = ",";
        private const string TimeHeaderName = "Time";
        private const string SessionPrefixSeperator = "_";

        /// <summary>
        /// Snapshot of parameter identifiers taken by WriteHeaders; data rows use it so their
        /// column order matches the headers, and Stop clears it so later Write calls return at
        /// once.
        /// </summary>
        private readonly IList<string> columnNames;
        private readonly IDashboardService dashboardService;
        private readonly IConfigurationService configurationService;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly IPageViewModel pageViewModel;
        private readonly ITextWriterFactory textWriterFactory;
        private readonly ITimeProvider timeProvider;
        private readonly IInvalidateThrottle<string[]> writeDataThrottle;
        /// <summary>
        /// Rows already joined into text, waiting for the timer or Stop to write them out.
        /// </summary>
        private readonly BlockingCollection<string> writeQueue;
        private readonly ITimer writeTimer;
        /// <summary>
        /// Serialises draining the queue and closing the writer between the timer callback and
        /// Stop.
        /// </summary>
        private readonly object processLock = new object();

        private string driverParameterName;
        private bool isProcessing;
        private ITextWriter textWriter;
        private bool throttleEnabled;

        public DataLoggingService(
            ILogger logger,
            ITimerFactory timerFactory,
            ITimeProvider timeProvider,
            IConfigurationService configurationService,
            IFileSystemProvider fileSystemProvider,
            IDashboardService dashboardService,
            IInvalidateThrottleFactory invalidateThrottleFactory,
            ITextWriterFactory textWriterFactory,
            IPageViewModel pageViewModel)
        {
            this.logger = logger;
            this.timeProvider = timeProvider;
            this.configurationService = configurationService;
            this.fileSystemProvider = fileSystemProvider;
            this.dashboardService = dashboardService;
            this.textWriterFactory = textWriterFactory;
            this.pageViewModel = pageViewModel;
            writeQueue = new BlockingCollection<string>();
            columnNames = new List<string>();

            // Setup throttle
            this.writeDataThrottle = invalidateThrottleFactory.Create<string[]>(
                ProcessWriteRequest,
                TimeSpan.FromSeconds(1.0 / this.dashboardService.DataLoggingThrottleHz));

            // When throttling is disabled the throttle is paused and Write queues rows directly
            // instead of posting them.
            this.throttleEnabled = this.dashboardService.DataLoggingThrottleEnabled;
            if (!this.throttleEnabled)
            {
                this.writeDataThrottle.Pause();
            }

            SubscribeToEvents();

            // The timer only runs between a successful Start and Stop; its tick drains the queue.
            writeTimer = timerFactory.Create(TimeSpan.FromMilliseconds(WriteIntervalMs).ToNanoseconds(), false);
            writeTimer.Elapsed += OnWriteTimeElapsed;
        }

        public bool IsRunning { get; private set; }

        public void Start()
        {
            // Set before the checks below, since AddToQueue drops rows while IsRunning is false
            // and the headers queued by WriteHeaders need it to be true.
            IsRunning = true;

            // Leftover rows from an earlier run are dropped so they do not go into the new file.
            writeQueue.Clear();
            configurationService.TryGetStringValue(
                PlatformResources.ConfigurationDiagnostics,
                PlatformResources.ConfigurationLogging,
                PlatformResources.ConfigurationLogFolderPath,
                out string logPath);

            // File names come from the current UTC time in the form yy-MM-dd HH-mm-ss plus .dvl,
            // so two starts within the same second produce the same path.
            var path = fileSystemProvider.CombinePaths(logPath, GetLogFileName());
            // An existing file is never overwritten; the run is abandoned and IsRunning drops back
            // to false.
            if (fileSystemProvider.FileExists(path))
            {
                logger.Error("Cannot start logging as the file: {0} already exists", path);
                IsRunning = false;
                return;
            }

            // The configured driver parameter names the per-session value that labels each
            // session's columns in the headers.
            driverParameterName = dashboardService.Configuration.Options.DriverInitials;
            if (string.IsNullOrEmpty(driverParameterName))
            {
                logger.Error("Failed to find Driver Parameter specified in the configuration file.");
                IsRunning = false;
                return;
            }

            textWriter = textWriterFactory.Create(path);
            WriteHeaders();
            // The writer and headers exist before the timer is enabled, so the first drain always
            // has a file to write to.
            writeTimer.Enabled = true;
        }

        public void Stop()
        {
            // Cleared first so rows arriving during shutdown are dropped instead of queued.
            IsRunning = false;
            writeTimer.Enabled = false;
            lock (processLock)
            {
                // Final drain under the lock, so rows still queued reach the file before it is
                // closed.
                ProcessQueue();
                if (textWriter != null)
                {
                    textWriter.Close();
                }
            }
            columnNames.Clear();
            // Reset in case a drain was cut off; otherwise ProcessQueue would skip every later
            // drain.
            isProcessing = false;
        }

        public void Write()
        {
            var sessionCount = pageViewModel.LiveSessions.Count;
            var columnCount = columnNames.Count;

            // One slot for the time plus one per session and column, e.g. 2 sessions and 3 columns
            // give 7 slots, filled session by session.
            var record = new string[(sessionCount * columnCount) + 1];
            var index = 1;

            // No row is produced before headers exist or when there are no sessions.
            if (sessionCount == 0 || columnCount == 0)
            {
                return;
            }

            // Time of day only, in UTC with milliseconds, matching the Time header column.
            var timeString = timeProvider.UtcNow.ToString("HH:mm:ss.fff");
            record[0] = timeString;
            
            for (var sessionIndex = 0; sessionIndex < sessionCount; sessionIndex++)
            {
                var liveSessionViewModel = pageViewModel.LiveSessions[sessionIndex];
                for (var columnIndex = 0; columnIndex < columnCount; columnIndex++)
                {
                    var parameterIdentifier = columnNames[columnIndex];
                    // Looked up by identifier in the live session view model, so the value is
                    // whatever raw text that session holds now.
                    IParameterDataViewModel parameterData = liveSessionViewModel[parameterIdentifier];
                    record[index++] = parameterData.RawData;
                }
            }

            // With throttling on, the throttle decides when the row reaches ProcessWriteRequest
            // and from there the queue.
            if (throttleEnabled)
            {
                writeDataThrottle.Post(record);
                return;
            }

            AddToQueue(record);
        }

        /// <summary>
        /// Detaches from dashboard events and the timer, then closes the writer; queued rows are
        /// not drained here.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();
            writeTimer.Enabled = false;
            writeTimer.Elapsed -= OnWriteTimeElapsed;

            if (textWriter != null)
            {
                textWriter.Close();
                textWriter = null;
            }
        }

        /// <summary>
        /// Joins all fields with commas; anything arriving while not running is discarded.
        /// </summary>
        private void AddToQueue(string[] record)
        {
            if (IsRunning)
            {
                writeQueue.Add(string.Join(Delimiter, record));
            }
        }

        /// <summary>
        /// Joins only the first count fields, as used by WriteHeaders with the number of slots it
        /// filled.
        /// </summary>
        private void AddToQueue(string[] record, int count)
        {
            if (IsRunning)
            {
                writeQueue.Add(string.Join(Delimiter, record, startIndex: 0, count: count));
            }
        }

        private string GetLogFileName()
        {
            return timeProvider.UtcNow.ToString("yy-MM-dd HH-mm-ss") + LogFileExtension;
        }

        private void OnDataLoggingThrottleEnabledChanged(object sender, EventArgs e)
        {
            throttleEnabled = dashboardService.DataLoggingThrottleEnabled;
            if (throttleEnabled)
            {
                writeDataThrottle.Resume();
            }
            else
            {
                writeDataThrottle.Pause();
            }
        }

        private void OnDataLoggingThrottleHzChanged(object sender, EventArgs e)
        {
            writeDataThrottle.UpdateInterval(TimeSpan.FromSeconds(1.0 / dashboardService.DataLoggingThrottleHz));
        }

        private void OnWriteTimeElapsed(object sender, TimerEventArgs e)
        {
            ProcessQueue();
        }

        private void PopulateColumnNames()
        {
            columnNames.Clear();
            foreach (var column in pageViewModel.ParameterColumns)
            {
                columnNames.Add(column.Parameter.ParameterIdentifier);
            }
        }

        /// <summary>
        /// Drains the queue until it stays empty for 2 ms. The lock is reentrant, so Stop can call
        /// this while holding it; isProcessing turns a nested call on the same thread into a no-op.
        /// </summary>
        private void ProcessQueue()
        {
            lock (processLock)
            {
                if (isProcessing)
                {
                    return;
                }

                try
                {
                    isProcessing = true;
                    while (writeQueue.TryTake(out string record, millisecondsTimeout: 2))
                    {
                        Write(record);
                    }
                }
                finally
                {
                    isProcessing = false;
                }
            }
        }

        /// <summary>
        /// Throttle callback that sends the throttled row down the same queuing path as unthrottled
        /// rows.
        /// </summary>
        private void ProcessWriteRequest(string[] data)
        {
            AddToQueue(data);
        }

        private void SubscribeToEvents()
        {
            dashboardService.DataLoggingThrottleHzChanged += OnDataLoggingThrottleHzChanged;
            dashboardService.DataLoggingThrottleEnabledChanged += OnDataLoggingThrottleEnabledChanged;
        }

        private void UnsubscribeFromEvents()
        {
            dashboardService.DataLoggingThrottleHzChanged -= OnDataLoggingThrottleHzChanged;
            dashboardService.DataLoggingThrottleEnabledChanged -= OnDataLoggingThrottleEnabledChanged;
        }

        /// <summary>
        /// Only runs from ProcessQueue, after Start has created the writer.
        /// </summary>
        private void Write(string record)
        {
            textWriter.WriteLine(record);
        }

        /// <summary>
        /// Builds three header rows with the same layout as data rows: driver-prefixed parameter
        /// names, driver labels alone, and units, each led by a Time column.
        /// </summary>
        private void WriteHeaders()
        {
            var count = pageViewModel.LiveSessions.Count * pageViewModel.ParameterColumns.Count + 1;
            var liveSessionCount = pageViewModel.LiveSessions.Count;
            string[] headerRecord1 = new string[count];
            string[] headerRecord2 = new string[count];
            string[] headerRecord3 = new string[count];
            
            var index = 0;
            headerRecord1[index] = TimeHeaderName;
            headerRecord2[index] = TimeHeaderName;
            headerRecord3[index++] = TimeHeaderName;
            // Fills the column snapshot that every later Write call uses for its row layout.
            PopulateColumnNames();

            for (var i = 0; i < liveSessionCount; i++)
            {
                foreach (var column in pageViewModel.ParameterColumns)
                {
                    // Fallback label from the session position, so the first session becomes
                    // Session01 and the tenth Session10.
                    string driverParameterValue = "Session" + (i + 1).ToString(format: "00");
                    
                    // Covers cases where driver initial values are null or empty
                    IParameterDataViewModel driverParameter = pageViewModel.LiveSessions[i][driverParameterName];
                    if (driverParameter != null && !string.IsNullOrEmpty(driverParameter.RawData))
                    {
                        driverParameterValue = driverParameter.RawData;
                    }
                       
                    string parameterName = column.Parameter.ParameterIdentifier;
                    // A session whose driver value is AB and a parameter Speed give the header
                    // AB_Speed.
                    headerRecord1[index] = driverParameterValue + SessionPrefixSeperator + parameterName;
                    headerRecord2[index] = driverParameterValue;
                    headerRecord3[index++] = column.Parameter.Units;
                }
            }

            AddToQueue(headerRecord1, index);
            AddToQueue(headerRecord2, index);
            AddToQueue(headerRecord3, index);
        }
    }
}
