namespace ZenteRix.Api.Work
{
    public interface IWorkQueueFactory
    {
        /// <summary>
        /// A new, empty work queue.
        /// </summary>
        IWorkQueue Create();
    }
}
