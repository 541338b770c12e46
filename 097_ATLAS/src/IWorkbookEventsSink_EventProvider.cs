namespace ATLAS
{
    internal sealed partial class IWorkbookEventsSink_EventProvider
    {
        ~IWorkbookEventsSink_EventProvider()
        {
            Cleanup();
        }

        private void Cleanup()
        {
            // This is the same release as the application's provider, with cookies taken from
            // IWorkbookEventsSink_SinkHelper entries.
            EventSinkCleanup.Release(this, ref m_ConnectionPoint, ref m_aEventSinkHelpers, sinkHelper => ((IWorkbookEventsSink_SinkHelper)sinkHelper).m_dwCookie);
        }
    }
}
