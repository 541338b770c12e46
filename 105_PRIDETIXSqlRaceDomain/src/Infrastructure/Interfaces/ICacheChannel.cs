using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface ICacheChannel
    {
        /// <summary>
        /// Unique identifier for the channel within the session
        /// </summary>
        uint Id { get; }

        /// <summary>
        /// Is the channel to be stored in a manner to support being located within the RAM of the computer
        /// </summary>
        bool InMemory { get; }

        /// <summary>
        /// Session context of the channel
        /// </summary>
        ISessionContext SessionContext { get; }

        /// <summary>
        /// Underlying native type of the data
        /// </summary>
        DataType DataType { get; }

        /// <summary>
        /// Native source of the data in the channel
        /// </summary>
        ChannelDataSourceType DataSource { get; }

        /// <summary>
        /// Amount of time between each sample for an uniform signal or 0 for a non-uniform one
        /// </summary>
        long Interval { get; }

        /// <summary>
        /// Size for each sample in bytes
        /// </summary>
        int SampleSizeInBytes { get; }

        /// <summary>
        /// Timestamp up to which the channel's data is held, as reported by the channel itself.
        /// </summary>
        long CoverageCursor { get; }

        /// <summary>
        /// Query to determine if the channel has data associated with the channel
        /// </summary>
        bool HasChannelData { get; }

        /// <summary>
        /// Set when data has changed since the last ClearDirty call.
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// Incremented whenever new data is added to the channel
        /// </summary>
        /// <returns></returns>
        int GetDataChangedCounter();

        /// <summary>
        /// Total number of samples currently held for the channel.
        /// </summary>
        long GetSampleCount();

        /// <summary>
        /// Marks the channel as being dirty
        /// </summary>
        void IncrementDataChangedCounter();

        /// <summary>
        /// Clear the dirty bit on the channel. Needs to have sole writer access
        /// </summary>
        void ClearDirty();
    }
}
