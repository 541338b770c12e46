namespace ZenteRix.Api.Data.Request
{
    /// <summary>
    /// The answer to a sample request: the samples, or null when none could be read.
    /// </summary>
    public interface ISampleDataResult
    {
        ISampleData Result { get; }

        /// <summary>
        /// The request the result answers.
        /// </summary>
        IDataRequest Request { get; }

        /// <summary>
        /// Releases the lock taken when the result was handed out.
        /// </summary>
        void Unlock();
    }
}
