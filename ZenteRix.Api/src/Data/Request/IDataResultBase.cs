namespace ZenteRix.Api.Data.Request
{
    /// <summary>
    /// The answer to a parameter's data request: the samples read, or null when none could be read.
    /// </summary>
    public interface IDataResultBase
    {
        IResultData Result { get; }

        /// <summary>
        /// Releases the lock taken when the result was handed out.
        /// </summary>
        void Unlock();
    }
}
