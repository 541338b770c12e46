using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Collections;

namespace PRIDETIX.SqlRace.Domain
{
    using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

    /// <summary>
    /// Public view of a recorded or live session: its configuration, laps, events and data entry
    /// points.
    /// </summary>
    public interface ISession
    {
        event EventHandler<SessionEventArgs> FunctionParametersAdded;
        event EventHandler<SessionEventArgs> FunctionParametersRemoved;
        event EventHandler<SessionEventArgs> ParametersAdded;
        event EventHandler<SessionEventArgs> RdaParametersChanged;
        /// <summary>
        /// Event that is raised in the event the Session is closed.
        /// </summary>
        event EventHandler<SessionClosedArgs> SessionClosed;
        event EventHandler<SessionStatusChangedEventArgs> SessionStatusChangedEventOccurred;

        ReadOnlyCollection<ApplicationGroup> ApplicationGroups { get; }
        SessionDataItemsCollection<Constant> Constants { get; }
        /// <summary>
        /// Time up to which data coverage has been reached; not necessarily the same as EndTime.
        /// </summary>
        long CoverageCursor { get; }
        long EndTime { get; }
        /// <summary>
        /// Null when the session has no epoch date.
        /// </summary>
        DateTime? EpochDate { get; }
        ReadOnlyCollection<EventDefinition> EventDefinitions { get; }
        EventCollection Events { get; }
        Guid InstanceIdentifier { get; }
        SessionKey Key { get; }
        ILapCollection LapCollection { get; }


        /// <summary>
        /// LapCollection should be used instead, since this instance can be swapped out and a
        /// captured reference goes stale.
        /// </summary>
        [Obsolete("This property breaks encapsulation and is not immutable. If you capture the instance, it may be replaced by SQL Race at a later stage, and you will have wrong data. Please use LapCollection property instead.")]
        LapCollection Laps { get; }

        long StartTime { get; }
        SessionState State { get; }

        /// <summary>
        /// Adds channel data.
        /// </summary>
        /// <param name="channelId">Id of the channel the data is for.</param>
        /// <param name="timestamp">Timestamp of the first data sample.</param>
        /// <param name="count">Number of samples.</param>
        /// <param name="data">Data in binary format (based on the channel definition).</param>
        /// <param name="notifyClient">If data is added to an existing session (file session/historical session currently being loaded) notifyClient=false should be used.</param>
        void AddChannelData(uint channelId, long timestamp, int count, byte[] data, bool notifyClient);

        /// <summary>
        /// Same as the overload that takes notifyClient, with no flag given by the caller.
        /// </summary>
        void AddChannelData(uint channelId, long timestamp, int count, byte[] data);

        /// <summary>
        /// Data generation routine. Takes an absolute Timestamp and array of channelIds for which to add data.
        /// </summary>
        /// <param name="timestamp">Time of the data sample in session time.</param>
        /// <param name="channelIds">channelIds for which to add data. All have to be of the same Channel structure.</param>
        /// <param name="data">Serialized data: previously serialized with GeneratorBinaryFormatter.</param>
        /// <param name="notifyClient">If data is added to an existing session (file session/historical session currently being loaded) notifyClient=false should be used.</param>
        void AddRowData(long timestamp, IList<uint> channelIds, byte[] data, bool notifyClient);

        /// <summary>
        /// Same as the overload that takes notifyClient, with no flag given by the caller.
        /// </summary>
        void AddRowData(long timestamp, IList<uint> channelIds, byte[] data);


        /// <summary>
        /// One channel with many timestamps; data holds one value of channelSizeInBytes per
        /// timestamp, so 4 timestamps at 8 bytes each needs 32 bytes.
        /// </summary>
        void AddRowData(uint channelId, long[] timestamps, byte[] data, int channelSizeInBytes, bool notifyClient);
        
        ConfigurationSet CreateConfiguration();
        ParameterDataAccessBase CreateParameterDataAccess(string parameterId);
        IEnumerable<Event> GetEventData(long startTime, long endTime);
        /// <summary>
        /// GetParameterOrDefault is the lookup to use where a missing identifier should not be
        /// treated as a failure.
        /// </summary>
        ParameterBase GetParameter(string parameterIdentifier);
        ParameterBase GetParameterOrDefault(string parameterIdentifier);

        /// <summary>
        /// Method that forces all parameters within the session to be recalculated from first principles.
        /// Until this is called the parameter data is assumed to be in a valid state and will not be recalculated.
        /// </summary>
        void RecalculateParameters();
    }
}
