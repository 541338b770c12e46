namespace PRIDETIX.SqlRace.Common.Events
{
    /// <summary>
    /// A simplified version of <see cref="System.Windows.Threading.Dispatcher"/>
    /// </summary>
    public interface IDispatcherFacade
    {
        /// <summary>
        /// Queues the method with its single argument on the dispatcher and returns without
        /// waiting.
        /// </summary>
        void BeginInvoke(System.Delegate method, object arg);
    }
}
