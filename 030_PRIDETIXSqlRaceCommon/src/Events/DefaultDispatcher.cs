namespace PRIDETIX.SqlRace.Common.Events
{
    using System;

    /// <summary>
    /// A default, do nothing facade for the dispatcher, to avoid coupling to the
    /// WPF dispatcher in projects which do not include WPF.
    /// </summary>
    public class DefaultDispatcher : IDispatcherFacade
    {
        /// <summary>
        /// Does nothing. Would be invoked on a UI thread.
        /// </summary>
        /// <param name="method">The event to publish.</param>
        /// <param name="arg">The payload of the event.</param>
        public void BeginInvoke(Delegate method, object arg)
        {
        }
    }
}
