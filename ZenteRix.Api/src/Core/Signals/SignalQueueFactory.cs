namespace ZenteRix.Api.Core.Signals
{
    public sealed class SignalQueueFactory : ISignalQueueFactory
    {
        /// <summary>
        /// Each call returns a new, separate queue.
        /// </summary>
        public ISignalQueue Create()
        {
            return new SignalQueue();
        }
    }
}
