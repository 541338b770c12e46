namespace ZenteRix.Api.Data.Request
{
    /// <summary>
    /// Holds the latest batch result of a display set; the data requests hand their results to it.
    /// </summary>
    public interface IBatchSampleDataResultContainer
    {
        /// <summary>
        /// The current result, locked for the caller (who unlocks it); null when there is none.
        /// </summary>
        IBatchSampleDataResult GetDataResultLocked();

        /// <summary>
        /// Keeps the result (locking it) in place of the current one (which is unlocked).
        /// </summary>
        void SetDataResult(IBatchSampleDataResult result);
    }
}
