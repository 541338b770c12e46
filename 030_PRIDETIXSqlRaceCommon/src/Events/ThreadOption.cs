namespace PRIDETIX.SqlRace.Common.Events
{
    /// <summary>
    /// Specifies on which thread a subscriber's callback method should be executed.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>
        /// The subscriber's callback is executed on the thread that raises the event.
        /// </summary>
        PublisherThread,


        /// <summary>
        /// The subscriber's callback is executed on the UI thread.
        /// </summary>
        UIThread,


        /// <summary>
        /// The subscriber's callback is executed on a background thread.
        /// </summary>
        BackgroundThread,
    }
}
