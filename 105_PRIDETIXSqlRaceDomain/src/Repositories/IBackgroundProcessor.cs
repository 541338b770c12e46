using System;
using PRIDETIX.SqlRace.Domain.Infrastructure;


namespace PRIDETIX.SqlRace.Domain.Repositories
{
    /// <summary>
    /// Describes the type of a background action that is initiated on a background batch thread
    /// </summary>
    internal enum BackgroundActionType
    {
        /// <summary>
        /// Identifies which kind of background write an action carries.
        /// </summary>
        Conversions,
        Parameters,
        Channels,
        EventDefinitions,
        Groups,
        Maps,
        LapMaps,
        SessionEventFiring,
        ErrorDefinitions,
        LapStatisticsPersistence,
        LapStatisticsBatchComplete,
        Logging,
        ConfigurationBlock
    }

    /// <summary>
    /// Perform some additional / background write tasks asynchronously
    /// </summary>
    /// <remarks>Implementations should use a dedicated single thread to perform these tasks</remarks>
    internal interface IBackgroundProcessor : IDisposable
    {
        /// <summary>
        /// Occurs when the [async operation completed].
        /// </summary>
        event EventHandler<AsyncEventArgs> AsyncOperationCompleted;

        /// <summary>
        /// Occurs after a background action one an item is completed
        /// </summary>
        event EventHandler<AsyncEventArgs> ActionCompleted;

        /// <summary>
        /// Add an additional action to process on the background thread
        /// </summary>
        /// <param name="action">The action.</param>
        void AddActionToProcess(BackgroundAction action);

        /// <summary>
        /// Flushes all of the items in the queue.
        /// </summary>
        /// <param name="sessionKey">The session key.</param>
        void Flush(Guid sessionKey);
    }
}
