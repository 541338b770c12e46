namespace ZenteRix.Api.Data.Sessions
{
    public interface IProgressSessionProcessingStatusUpdateFactory
    {
        /// <summary>
        /// Creates a status update for reporting session processing progress.
        /// </summary>
        IProgressSessionProcessingStatusUpdate Create();
    }
}
