using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
namespace ATLAS {
    /// <summary>
    /// Event interface that is triggered when new time base data is available.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    public sealed class ITimeBaseEventsSink_SinkHelper : ITimeBaseEventsSink {
        /// <summary>
        /// Stays 0 until a connection point advises this sink and stores the returned cookie here;
        /// the same cookie is needed to unadvise, so it must not be overwritten while connected.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// Each field holds at most one handler per event, and assigning a new delegate replaces
        /// the previous one unless they were combined first.
        /// </summary>
        public ATLAS.ITimeBaseEventsSink_OnNewTimeBaseEventHandler m_OnNewTimeBaseDelegate;
        public ATLAS.ITimeBaseEventsSink_OnNewCursorEventHandler m_OnNewCursorDelegate;
        public ATLAS.ITimeBaseEventsSink_OnScrollEventHandler m_OnScrollDelegate;
        public ATLAS.ITimeBaseEventsSink_OnNewCoverageCursorEventHandler m_OnNewCoverageCursorDelegate;
        /// <summary>
        /// <para>A new time base is available.</para>
        /// </summary>
        public void OnNewTimeBase() {
            // Each method checks its own delegate for null before calling it, so a sink with only
            // some handlers attached still accepts every event from the COM source without
            // throwing.
            if ((this.m_OnNewTimeBaseDelegate != null)) {
                this.m_OnNewTimeBaseDelegate();
            }
        }

        /// <summary>
        /// <para>The cursor position has moved.</para>
        /// <para>The cursor position has moved.</para>
        /// </summary>
        public void OnNewCursor() {
            if ((this.m_OnNewCursorDelegate != null)) {
                this.m_OnNewCursorDelegate();
            }
        }

        /// <summary>
        /// <para>The graph has scrolled.</para>
        /// <para>The graph has been scrolled, either manually or automatically.</para>
        /// </summary>
        public void OnScroll() {
            if ((this.m_OnScrollDelegate != null)) {
                this.m_OnScrollDelegate();
            }
        }

        /// <summary>
        /// <para>The coverage cursor position has moved.</para>
        /// <para>The coverage cursor position has been changed.</para>
        /// </summary>
        /// <param name="a">The new coverage cursor position.</param>
        public void OnNewCoverageCursor(double a) {
            // The position is passed through unchanged; this sink applies no range check or
            // conversion.
            if ((this.m_OnNewCoverageCursorDelegate != null)) {
                this.m_OnNewCoverageCursorDelegate(a);
            }
        }

        /// <summary>
        /// Internal so only code in this assembly creates sinks; every delegate starts null, so
        /// each event is a no-op until a handler is assigned.
        /// </summary>
        internal ITimeBaseEventsSink_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_OnNewTimeBaseDelegate = null;
            this.m_OnNewCursorDelegate = null;
            this.m_OnScrollDelegate = null;
            this.m_OnNewCoverageCursorDelegate = null;
        }
    }

    /// <summary>
    /// Event interface that is triggered when the current session has been updated.  This event may be used either for receiving updates on the current number of acquisition loggers, or for receiving updates to Upload / Export progress.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    public sealed class IATLASEventsSink_SinkHelper : IATLASEventsSink {
        /// <summary>
        /// Holds the cookie from advising this sink, with the same rules as the time base sink: 0
        /// until connected, and kept intact until unadvised.
        /// </summary>
        public int m_dwCookie;
        public ATLAS.IATLASEventsSink_OnSessionLoadedEventHandler m_OnSessionLoadedDelegate;
        public ATLAS.IATLASEventsSink_OnSessionClosedEventHandler m_OnSessionClosedDelegate;
        public ATLAS.IATLASEventsSink_OnTelemetryStartedEventHandler m_OnTelemetryStartedDelegate;
        public ATLAS.IATLASEventsSink_OnTelemetryStoppedEventHandler m_OnTelemetryStoppedDelegate;
        public ATLAS.IATLASEventsSink_OnNewLapEventHandler m_OnNewLapDelegate;
        public ATLAS.IATLASEventsSink_OnNewBurstEventHandler m_OnNewBurstDelegate;
        public ATLAS.IATLASEventsSink_OnUploadCompletedEventHandler m_OnUploadCompletedDelegate;
        public ATLAS.IATLASEventsSink_OnExportCompletedEventHandler m_OnExportCompletedDelegate;
        public ATLAS.IATLASEventsSink_OnStartOfBurstEventHandler m_OnStartOfBurstDelegate;
        public ATLAS.IATLASEventsSink_OnNewParameterListEventHandler m_OnNewParameterListDelegate;
        public ATLAS.IATLASEventsSink_OnExitEventHandler m_OnExitDelegate;
        public ATLAS.IATLASEventsSink_OnUploadStartedEventHandler m_OnUploadStartedDelegate;
        public ATLAS.IATLASEventsSink_OnFastestLapUploadCompletedEventHandler m_OnFastestLapUploadCompletedDelegate;
        public ATLAS.IATLASEventsSink_OnSessionEventEventHandler m_OnSessionEventDelegate;
        public ATLAS.IATLASEventsSink_OnSessionEventExEventHandler m_OnSessionEventExDelegate;
        public ATLAS.IATLASEventsSink_OnNewCoverageCursorEventHandler m_OnNewCoverageCursorDelegate;
        public ATLAS.IATLASEventsSink_OnWorkbookOpenedEventHandler m_OnWorkbookOpenedDelegate;
        /// <summary>
        /// <para>A new session has just been loaded.</para>
        /// </summary>
        /// <param name="a">Session (0.. MAXSESSIONS)</param>
        /// <param name="b">Name of data file</param>
        public void OnSessionLoaded(int a, string b) {
            // Session number and file name are forwarded as given; a null or empty file name
            // reaches the handler unchanged.
            if ((this.m_OnSessionLoadedDelegate != null)) {
                this.m_OnSessionLoadedDelegate(a, b);
            }
        }

        /// <summary>
        /// <para>An existing session has just been closed.</para>
        /// </summary>
        /// <param name="a">Session (0.. MAXSESSIONS)</param>
        /// <param name="b">Name of data file</param>
        public void OnSessionClosed(int a, string b) {
            if ((this.m_OnSessionClosedDelegate != null)) {
                this.m_OnSessionClosedDelegate(a, b);
            }
        }

        /// <summary>
        /// <para>Telemetry has just started receiving data from the acquisition unit (e.g. power turned on).  This event may be generated by more than one session - the a parameter will identify the current session number for this event.</para>
        /// </summary>
        /// <param name="a">Session (0.. MAXSESSIONS)</param>
        public void OnTelemetryStarted(int a) {
            if ((this.m_OnTelemetryStartedDelegate != null)) {
                this.m_OnTelemetryStartedDelegate(a);
            }
        }

        /// <summary>
        /// <para>Telemetry has just stopped receiving data from the acquisition unit (e.g. power turned off).  This event may be generated by more than one session - the a parameter will identify the current session number for this event.</para>
        /// </summary>
        /// <param name="a">Session (0.. MAXSESSIONS)</param>
        public void OnTelemetryStopped(int a) {
            if ((this.m_OnTelemetryStoppedDelegate != null)) {
                this.m_OnTelemetryStoppedDelegate(a);
            }
        }

        /// <summary>
        /// <para>A new lap has just been registered.  This event may be generated by more than one session - the a parameter will identify the current session number for this event.</para>
        /// </summary>
        /// <param name="a">Session (0.. MAXSESSIONS)</param>
        /// <param name="b">Logger</param>
        /// <param name="c">Timestamp (i.e. elapsed seconds since beginning of measurement)</param>
        public void OnNewLap(int a, int b, double c) {
            // The timestamp is forwarded as a double in elapsed seconds, so a handler sees
            // fractions of a second as they arrive.
            if ((this.m_OnNewLapDelegate != null)) {
                this.m_OnNewLapDelegate(a, b, c);
            }
        }

        /// <summary>
        /// <para>A new burst of telemetry data has arrived.  This event may be generated by more than one session - the a parameter will identify the current session number for this event.</para>
        /// </summary>
        /// <param name="a">Session (0.. MAXSESSIONS)</param>
        public void OnNewBurst(int a) {
            if ((this.m_OnNewBurstDelegate != null)) {
                this.m_OnNewBurstDelegate(a);
            }
        }

        /// <summary>
        /// <para>A new data upload has been completed.  This event may be generated by more than one session - the a parameter will identify the current session number for this event.</para>
        /// </summary>
        /// <param name="a">Session (0.. MAXSESSIONS)</param>
        public void OnUploadCompleted(int a) {
            if ((this.m_OnUploadCompletedDelegate != null)) {
                this.m_OnUploadCompletedDelegate(a);
            }
        }

        /// <summary>
        /// <para>A new data export has been completed.</para>
        /// </summary>
        /// <param name="a">Name of the file that was exported</param>
        /// <param name="b">Destination directory</param>
        /// <param name="c">Start time (seconds since beginning of input file)</param>
        /// <param name="d">End time (seconds before end of input file)</param>
        /// <param name="e">Status: 0 => Done; 1 => Aborted</param>
        /// <param name="f">Start time (Lap number)</param>
        /// <param name="g">End time (Lap number)</param>
        public void OnExportCompleted(string a, string b, double c, double d, int e, double f, double g) {
            // All seven values are forwarded in declared order, and a handler must keep the same
            // order: file, directory, start and end seconds, status, start and end lap. Status 0
            // means done and 1 means aborted, so a handler should check e before treating the
            // export as complete. The end time counts back from the end of the input file, so it
            // cannot be compared directly with the start time, which counts from the beginning.
            if ((this.m_OnExportCompletedDelegate != null)) {
                this.m_OnExportCompletedDelegate(a, b, c, d, e, f, g);
            }
        }

        /// <summary>
        /// <para>A new burst of telemetry has just been loaded into the current session.  Unlike the 'newburst' event, this event only occurs when new data has been uploaded from the logging device - not when a new file has been loaded from disk.</para>
        /// </summary>
        /// <param name="a">Session (0.. MAXSESSIONS)</param>
        public void OnStartOfBurst(int a) {
            // This event fires only for data uploaded from the logging device, so a handler that
            // also needs data loaded from disk must listen to OnNewBurst.
            if ((this.m_OnStartOfBurstDelegate != null)) {
                this.m_OnStartOfBurstDelegate(a);
            }
        }

        /// <summary>
        /// <para>A new parameter list has been uploaded.  This event only occurs when a new parameter list has been uploaded from the logging device - not when a new file has been loaded from disk.  It is then safe to send new Acquisition Sheet commands to the logger.  This event may be generated by more than one session - the a parameter will identify the current session number for this event.</para>
        /// </summary>
        /// <param name="a">Session (0.. MAXSESSIONS)</param>
        /// <param name="b">Logger</param>
        public void OnNewParameterList(int a, int b) {
            // Once this event has fired for a logger, it is safe to send it new Acquisition Sheet
            // commands, so code that sends such commands should wait for it.
            if ((this.m_OnNewParameterListDelegate != null)) {
                this.m_OnNewParameterListDelegate(a, b);
            }
        }

        /// <summary>
        /// <para>ATLAS is in the process of closing.</para>
        /// </summary>
        public void OnExit() {
            // Raised while the host application is closing, so a handler should release its COM
            // references and unadvise rather than start new calls into the application.
            if ((this.m_OnExitDelegate != null)) {
                this.m_OnExitDelegate();
            }
        }

        /// <summary>
        /// <para>Data upload is about to begin. Useful if you want to pause communications while uploading burst data.</para>
        /// </summary>
        /// <param name="a">Session (0.. MAXSESSIONS)</param>
        public void OnUploadStarted(int a) {
            // Paired with OnUploadCompleted, so a handler that pauses communications here can
            // resume them when the completion event arrives for the same session number.
            if ((this.m_OnUploadStartedDelegate != null)) {
                this.m_OnUploadStartedDelegate(a);
            }
        }

        /// <summary>
        /// <para>Fastest lap data upload has completed.</para>
        /// </summary>
        /// <param name="a">Session (0.. MAXSESSIONS)</param>
        public void OnFastestLapUploadCompleted(int a) {
            if ((this.m_OnFastestLapUploadCompletedDelegate != null)) {
                this.m_OnFastestLapUploadCompletedDelegate(a);
            }
        }

        /// <summary>
        /// <para>A session event has been registered.</para>
        /// </summary>
        /// <param name="a">Session (0.. MAXSESSIONS)</param>
        /// <param name="b">Logger</param>
        public void OnSessionEvent(int a, int b) {
            if ((this.m_OnSessionEventDelegate != null)) {
                this.m_OnSessionEventDelegate(a, b);
            }
        }

        /// <summary>
        /// <para>A session event has been registered.</para>
        /// </summary>
        /// <param name="a">Session (0.. MAXSESSIONS)</param>
        /// <param name="b">Logger</param>
        /// <param name="c">Event time (i.e. elapsed seconds since beginning of measurement)</param>
        public void OnSessionEventEx(int a, int b, double c) {
            // Carries the same session and logger as OnSessionEvent plus the event time, so a
            // handler subscribed to both may see one event twice.
            if ((this.m_OnSessionEventExDelegate != null)) {
                this.m_OnSessionEventExDelegate(a, b, c);
            }
        }

        /// <summary>
        /// <para>The coverage cursor position has moved.</para>
        /// <para>The coverage cursor position has been changed.</para>
        /// </summary>
        /// <param name="a">The new coverage cursor position.</param>
        public void OnNewCoverageCursor(double a) {
            // Shares its name and signature with the time base sink's coverage cursor event, but
            // the two are separate sinks and each needs its own handler.
            if ((this.m_OnNewCoverageCursorDelegate != null)) {
                this.m_OnNewCoverageCursorDelegate(a);
            }
        }

        /// <summary>
        /// <para>A new ATLAS Workbook has been loaded.</para>
        /// <para>A new ATLAS Workbook has just been loaded.  This event may be used to detect when workbooks are created or reloaded.</para>
        /// </summary>
        public void OnWorkbookOpened() {
            if ((this.m_OnWorkbookOpenedDelegate != null)) {
                this.m_OnWorkbookOpenedDelegate();
            }
        }

        /// <summary>
        /// Every delegate starts null, and the cookie stays 0 until the sink is advised.
        /// </summary>
        internal IATLASEventsSink_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_OnSessionLoadedDelegate = null;
            this.m_OnSessionClosedDelegate = null;
            this.m_OnTelemetryStartedDelegate = null;
            this.m_OnTelemetryStoppedDelegate = null;
            this.m_OnNewLapDelegate = null;
            this.m_OnNewBurstDelegate = null;
            this.m_OnUploadCompletedDelegate = null;
            this.m_OnExportCompletedDelegate = null;
            this.m_OnStartOfBurstDelegate = null;
            this.m_OnNewParameterListDelegate = null;
            this.m_OnExitDelegate = null;
            this.m_OnUploadStartedDelegate = null;
            this.m_OnFastestLapUploadCompletedDelegate = null;
            this.m_OnSessionEventDelegate = null;
            this.m_OnSessionEventExDelegate = null;
            this.m_OnNewCoverageCursorDelegate = null;
            this.m_OnWorkbookOpenedDelegate = null;
        }
    }
}
