namespace ZenteRix.Api.Core.Signals
{
    public interface ISignalQueueFactory
    {
        /// <summary>
        /// A new, empty signal queue.
        /// </summary>
        ISignalQueue Create();
    }
}
