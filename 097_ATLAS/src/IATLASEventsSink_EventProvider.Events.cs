namespace ATLAS
{
    internal sealed partial class IATLASEventsSink_EventProvider
    {
        /// <summary>
        /// The finalizer runs on the finalizer thread when the provider becomes unreachable. It
        /// releases the connection point and the sink helpers, so the application stops calling
        /// into helpers that are no longer referenced.
        /// </summary>
        ~IATLASEventsSink_EventProvider()
        {
            Cleanup();
        }

        private void Cleanup()
        {
            // Every entry in m_aEventSinkHelpers must be an IATLASEventsSink_SinkHelper, or the
            // cast in the cookie selector throws. Each helper's m_dwCookie is the cookie it was
            // advised with. The fields are passed by ref so Release can write back to them.
            EventSinkCleanup.Release(this, ref m_ConnectionPoint, ref m_aEventSinkHelpers, sinkHelper => ((IATLASEventsSink_SinkHelper)sinkHelper).m_dwCookie);
        }

        // The interface's events, each added and removed through the add_ and remove_ methods (the
        // names that the runtime calls on the provider of a COM object's events).
        event IATLASEventsSink_OnSessionLoadedEventHandler IATLASEventsSink_Event.OnSessionLoaded
        {
            // These are explicit interface implementations, reachable only through
            // IATLASEventsSink_Event. In every block, add and remove must name the same event. A
            // mismatched remove would leave the handler advised.
            add { add_OnSessionLoaded(value); }
            remove { remove_OnSessionLoaded(value); }
        }

        event IATLASEventsSink_OnSessionClosedEventHandler IATLASEventsSink_Event.OnSessionClosed
        {
            add { add_OnSessionClosed(value); }
            remove { remove_OnSessionClosed(value); }
        }

        event IATLASEventsSink_OnTelemetryStartedEventHandler IATLASEventsSink_Event.OnTelemetryStarted
        {
            add { add_OnTelemetryStarted(value); }
            remove { remove_OnTelemetryStarted(value); }
        }

        event IATLASEventsSink_OnTelemetryStoppedEventHandler IATLASEventsSink_Event.OnTelemetryStopped
        {
            add { add_OnTelemetryStopped(value); }
            remove { remove_OnTelemetryStopped(value); }
        }

        event IATLASEventsSink_OnNewLapEventHandler IATLASEventsSink_Event.OnNewLap
        {
            add { add_OnNewLap(value); }
            remove { remove_OnNewLap(value); }
        }

        event IATLASEventsSink_OnNewBurstEventHandler IATLASEventsSink_Event.OnNewBurst
        {
            add { add_OnNewBurst(value); }
            remove { remove_OnNewBurst(value); }
        }

        event IATLASEventsSink_OnUploadCompletedEventHandler IATLASEventsSink_Event.OnUploadCompleted
        {
            add { add_OnUploadCompleted(value); }
            remove { remove_OnUploadCompleted(value); }
        }

        event IATLASEventsSink_OnExportCompletedEventHandler IATLASEventsSink_Event.OnExportCompleted
        {
            add { add_OnExportCompleted(value); }
            remove { remove_OnExportCompleted(value); }
        }

        event IATLASEventsSink_OnStartOfBurstEventHandler IATLASEventsSink_Event.OnStartOfBurst
        {
            add { add_OnStartOfBurst(value); }
            remove { remove_OnStartOfBurst(value); }
        }

        event IATLASEventsSink_OnNewParameterListEventHandler IATLASEventsSink_Event.OnNewParameterList
        {
            add { add_OnNewParameterList(value); }
            remove { remove_OnNewParameterList(value); }
        }

        event IATLASEventsSink_OnExitEventHandler IATLASEventsSink_Event.OnExit
        {
            add { add_OnExit(value); }
            remove { remove_OnExit(value); }
        }

        event IATLASEventsSink_OnUploadStartedEventHandler IATLASEventsSink_Event.OnUploadStarted
        {
            add { add_OnUploadStarted(value); }
            remove { remove_OnUploadStarted(value); }
        }

        event IATLASEventsSink_OnFastestLapUploadCompletedEventHandler IATLASEventsSink_Event.OnFastestLapUploadCompleted
        {
            add { add_OnFastestLapUploadCompleted(value); }
            remove { remove_OnFastestLapUploadCompleted(value); }
        }

        event IATLASEventsSink_OnNewCoverageCursorEventHandler IATLASEventsSink_Event.OnNewCoverageCursor
        {
            add { add_OnNewCoverageCursor(value); }
            remove { remove_OnNewCoverageCursor(value); }
        }

        event IATLASEventsSink_OnWorkbookOpenedEventHandler IATLASEventsSink_Event.OnWorkbookOpened
        {
            add { add_OnWorkbookOpened(value); }
            remove { remove_OnWorkbookOpened(value); }
        }

        event IATLASEventsSink_OnSessionEventEventHandler IATLASEventsSink_Event.OnSessionEvent
        {
            add { add_OnSessionEvent(value); }
            remove { remove_OnSessionEvent(value); }
        }

        event IATLASEventsSink_OnSessionEventExEventHandler IATLASEventsSink_Event.OnSessionEventEx
        {
            add { add_OnSessionEventEx(value); }
            remove { remove_OnSessionEventEx(value); }
        }
    }
}
