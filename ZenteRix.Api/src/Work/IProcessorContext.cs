namespace ZenteRix.Api.Work
{
    /// <summary>
    /// The context a processor's handler runs in (handed to each handler and filter).
    /// </summary>
    public interface IProcessorContext
    {
        /// <summary>
        /// Cancelled when the queue is cancelled (its owner is disposed): a long handler stops early.
        /// </summary>
        System.Threading.CancellationToken Token { get; }
    }
}
