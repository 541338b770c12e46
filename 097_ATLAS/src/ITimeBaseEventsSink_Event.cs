namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The time base's events (ITimeBaseEventsSink) as .NET events. On the COM object, adding or
    /// removing a handler goes through ITimeBaseEventsSink_EventProvider, which advises a sink helper
    /// on the time base's connection point.
    /// </summary>
    [ComEventInterface(typeof(ITimeBaseEventsSink), typeof(ITimeBaseEventsSink_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface ITimeBaseEventsSink_Event
    {
        event ITimeBaseEventsSink_OnNewCoverageCursorEventHandler OnNewCoverageCursor;
        event ITimeBaseEventsSink_OnNewCursorEventHandler OnNewCursor;
        event ITimeBaseEventsSink_OnNewTimeBaseEventHandler OnNewTimeBase;
        event ITimeBaseEventsSink_OnScrollEventHandler OnScroll;
    }
}
