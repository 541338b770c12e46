namespace ATLAS
{
    internal sealed partial class ITimeBaseEventsSink_EventProvider
    {
        ~ITimeBaseEventsSink_EventProvider()
        {
            Cleanup();
        }

        private void Cleanup()
        {
            EventSinkCleanup.Release(this, ref m_ConnectionPoint, ref m_aEventSinkHelpers, sinkHelper => ((ITimeBaseEventsSink_SinkHelper)sinkHelper).m_dwCookie);
        }

        // The interface's events, each added and removed through the add_ and remove_ methods (the
        // names that the runtime calls on the provider of a COM object's events).
        event ITimeBaseEventsSink_OnNewCoverageCursorEventHandler ITimeBaseEventsSink_Event.OnNewCoverageCursor
        {
            add { add_OnNewCoverageCursor(value); }
            remove { remove_OnNewCoverageCursor(value); }
        }

        event ITimeBaseEventsSink_OnNewCursorEventHandler ITimeBaseEventsSink_Event.OnNewCursor
        {
            add { add_OnNewCursor(value); }
            remove { remove_OnNewCursor(value); }
        }

        event ITimeBaseEventsSink_OnNewTimeBaseEventHandler ITimeBaseEventsSink_Event.OnNewTimeBase
        {
            add { add_OnNewTimeBase(value); }
            remove { remove_OnNewTimeBase(value); }
        }

        event ITimeBaseEventsSink_OnScrollEventHandler ITimeBaseEventsSink_Event.OnScroll
        {
            add { add_OnScroll(value); }
            remove { remove_OnScroll(value); }
        }
    }
}
