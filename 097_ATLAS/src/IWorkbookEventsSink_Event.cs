namespace ATLAS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The workbook's events (IWorkbookEventsSink) as .NET events, through
    /// IWorkbookEventsSink_EventProvider. The sink's methods are not in the tree (its sink helper
    /// implements none), so there are none here.
    /// </summary>
    [ComEventInterface(typeof(IWorkbookEventsSink), typeof(IWorkbookEventsSink_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface IWorkbookEventsSink_Event
    {
    }
}
