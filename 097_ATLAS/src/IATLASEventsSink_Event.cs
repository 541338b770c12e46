namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The application's events (IATLASEventsSink) as .NET events. On the COM object, adding or
    /// removing a handler goes through IATLASEventsSink_EventProvider, which advises a sink helper
    /// on the application's connection point.
    /// </summary>
    [ComEventInterface(typeof(IATLASEventsSink), typeof(IATLASEventsSink_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface IATLASEventsSink_Event
    {
        /// <summary>
        /// Each event is raised when the application calls the IATLASEventsSink method of the same
        /// name on the sink helper. Adding a handler here is what advises that helper on the
        /// connection point.
        /// </summary>
        event IATLASEventsSink_OnSessionLoadedEventHandler OnSessionLoaded;
        event IATLASEventsSink_OnSessionClosedEventHandler OnSessionClosed;
        event IATLASEventsSink_OnTelemetryStartedEventHandler OnTelemetryStarted;
        event IATLASEventsSink_OnTelemetryStoppedEventHandler OnTelemetryStopped;
        event IATLASEventsSink_OnNewLapEventHandler OnNewLap;
        event IATLASEventsSink_OnNewBurstEventHandler OnNewBurst;
        event IATLASEventsSink_OnUploadCompletedEventHandler OnUploadCompleted;
        event IATLASEventsSink_OnExportCompletedEventHandler OnExportCompleted;
        event IATLASEventsSink_OnStartOfBurstEventHandler OnStartOfBurst;
        event IATLASEventsSink_OnNewParameterListEventHandler OnNewParameterList;
        event IATLASEventsSink_OnExitEventHandler OnExit;
        event IATLASEventsSink_OnUploadStartedEventHandler OnUploadStarted;
        event IATLASEventsSink_OnFastestLapUploadCompletedEventHandler OnFastestLapUploadCompleted;
        event IATLASEventsSink_OnNewCoverageCursorEventHandler OnNewCoverageCursor;
        event IATLASEventsSink_OnWorkbookOpenedEventHandler OnWorkbookOpened;
        event IATLASEventsSink_OnSessionEventEventHandler OnSessionEvent;
        /// <summary>
        /// This is a separate event from OnSessionEvent. A handler on one never receives calls made
        /// to the other.
        /// </summary>
        event IATLASEventsSink_OnSessionEventExEventHandler OnSessionEventEx;
    }
}
