using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Defines members to manage sessions for comparisons and composite session.
    /// </summary>
    public interface ICompositeSession : IDisposable
    {
        /// <summary>
        /// Occurs when application groups have been added to sessions' DFAs.
        /// </summary>
        event EventHandler<SessionEventArgs> ApplicationGroupsAdded;

        /// <summary>
        /// Occurs when channels have been added to sessions' DFAs
        /// </summary>
        event EventHandler<SessionEventArgs> ChannelsAdded;

        /// <summary>
        /// Event raised when session configuration has been processed.
        /// </summary>
        event EventHandler<SessionEventArgs> ConfigurationProcessed;

        /// <summary>
        /// Occurs when conversions have been added to sessions' DFAs
        /// </summary>
        event EventHandler<SessionEventArgs> ConversionsAdded;

        /// <summary>
        /// Occurs when either errors have been inserted or existing error updated.
        /// </summary>
        event EventHandler<ItemErrorArgs> ErrorDataAdded;

        /// <summary>
        /// Occurs when error definitions have been added to sessions' DFAs.
        /// </summary>
        event EventHandler<SessionEventArgs> ErrorDefinitionsAdded;

        /// <summary>
        /// Occurs when events has been added to the telemetry sessions.
        /// </summary>
        event EventHandler<ItemEventArgs> EventDataAdded;

        /// <summary>
        /// Occurs when event definitions have been added to sessions' DFAs.
        /// </summary>
        event EventHandler<SessionEventArgs> EventDefinitionsAdded;

        /// <summary>
        /// Lap has been completed on the active session.
        /// </summary>
        event EventHandler<LapEventArgs> LapCompleted;

        /// <summary>
        /// Lap has begun on the active session.
        /// </summary>
        event EventHandler<LapEventArgs> LapStarted;

        /// <summary>
        /// Event arg holding information about the newly completed lap statistics
        /// </summary>
        event EventHandler<LapStatisticsEventArgs> LapStatisticsCompleted;

        /// <summary>
        /// Event arg holding information about the newly persisted lap statistics
        /// </summary>
        event EventHandler<LapStatisticsEventArgs> LapStatisticsPersisted;

        /// <summary>
        /// Occurs when an error occurs when contacting the messaging service.
        /// </summary>
        event EventHandler<MessagingErrorEventArgs> MessagingErrorOccurred;

        /// <summary>
        /// A new fastest lap was established.
        /// </summary>
        event EventHandler<LapEventArgs> NewFastestLap;

        /// <summary>
        /// Occurs when an exception was thrown when adding channel data through DataProcessors.
        /// The event handler is expected to mark the error as handled.
        /// </summary>
        event EventHandler<AddChannelDataErrorEventArgs> OnAddChannelDataError;

        /// <summary>
        /// Occurs when parameters has been added to the sessions' DFAs.
        /// </summary>
        event EventHandler<SessionEventArgs> ParametersAdded;

        /// <summary>
        /// Occurs when a session has been added to the composite telemetry container.
        /// </summary>
        event EventHandler<CompositeSessionEventArgs> SessionAdded;

        /// <summary>
        /// Occurs when a session's end time has been determined.
        /// </summary>
        event EventHandler<SessionClosedArgs> SessionClosed;

        /// <summary>
        /// Occurs when a session has changed its identifier.
        /// </summary>
        event EventHandler<SessionIdentifierChangedEventArgs> SessionIdentifierChangedEventOccurred;

        /// <summary>
        /// Occurs when a session has been removed to the telemetry.
        /// </summary>
        event EventHandler<CompositeSessionEventArgs> SessionRemoved;

        /// <summary>
        /// Event raised when the status of the underlying composite telemetry has been changed.
        /// </summary>
        event EventHandler<SessionStatusChangedEventArgs> SessionStatusChangedEventOccurred;

        /// <summary>
        /// Occurs when a started message is received for the session or any of its parents.
        /// </summary>
        event EventHandler<EventArgs> TelemetryStarted;

        /// <summary>
        /// Occurs when the details of the session has changed and the user interface is supposed to respond to this.
        /// </summary>
        event EventHandler<SessionDetailChangedEventArgs> SessionDetailChangedEventOccurred;

        /// <summary>
        /// Occurs when a session is reported as unavailable.
        /// </summary>
        event EventHandler<SessionNotAvailableEventArgs> SessionNotAvailableEventOccurred;

        /// <summary>
        /// Gets a value indicating whether the composite compose sessions to have equal durations.
        /// If true, the other sessions will be fitted to the length of the primary session.
        /// </summary>
        /// <value><c>true</c> if laps should be auto fitted; otherwise, <c>false</c>.</value>
        bool AutoFitLaps { get; }

        /// <summary>
        /// Gets the automatic fit limit.
        /// </summary>
        /// <value>The automatic fit limit.</value>
        double AutoFitLimit { get; }

        /// <summary>
        /// Gets or sets the compare session mode, defining which, and how other sessions, are compared to the primary session.
        /// </summary>
        /// <value>The compare session mode.</value>
        ICompareSessionMode CompareSessionMode { get; set; }

        /// <summary>
        /// Gets the conversions of all the underlying sessions, keyed by session key.
        /// </summary>
        /// <value>The conversions.</value>
        IDictionary<SessionKey, ReadOnlyCollection<ConversionBase>> Conversions { get; }

        /// <summary>
        /// Gets the offset value for comparing sessions against the primary session.
        /// </summary>
        long CompareSessionTimeOffset { get; }

        /// <summary>
        /// Gets the time offset as it is currently represented.
        /// </summary>
        /// <remarks>
        /// This time offset may be impacted by different modes of this composite telemetry container,
        /// for example when comparing sessions and the time offset is represented as distance. But the
        /// actual time offset will then still be the time offset used to compare sessions.
        /// </remarks>
        PdaCurrentPosition CurrentOffset { get; }

        /// <summary>
        /// Gets the time offset for the secondary sessions so that they are aligned to the
        /// master session.
        /// </summary>
        PdaCurrentPosition DefaultSessionOffset { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ICompositeSession" /> is disposed.
        /// </summary>
        bool Disposed { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// The end time is the maximum session end time of all the underlying sessions.
        /// </summary>
        long EndTime { get; }

        /// <summary>
        /// Gets the error definitions of all the underlying sessions, keyed by session key.
        /// </summary>
        /// <value>The error definitions.</value>
        IDictionary<SessionKey, ReadOnlyCollection<ErrorDefinition>> ErrorDefinitions { get; }

        /// <summary>
        /// Gets the event definitions of all the underlying sessions, keyed by session key.
        /// </summary>
        /// <value>The event definitions.</value>
        IDictionary<SessionKey, ReadOnlyCollection<EventDefinition>> EventDefinitions { get; }

        /// <summary>
        /// Gets the events of all the underlying sessions, keyed by session key.
        /// </summary>
        IDictionary<SessionKey, EventCollection> Events { get; }

        /// <summary>
        /// Gets or sets the identifier of this telemetry session.
        /// </summary>
        /// <value>The identifier.</value>
        string Identifier { get; set; }

        /// <summary>
        /// Gets the data items of all the underlying sessions, keyed by session key.
        /// </summary>
        /// <value>The items.</value>
        IDictionary<SessionKey, SessionDataItemsCollection<SessionDataItem>> Items { get; }

        /// <summary>
        /// Gets the key of this instance.
        /// </summary>
        CompositeSessionKey Key { get; }

        /// <summary>
        /// Gets the laps of all the underlying sessions, keyed by session key.
        /// </summary>
        IDictionary<SessionKey, ILapCollection> Laps { get; }

        /// <summary>
        /// Gets or sets the composite session mode in use.
        /// This property is settable with modes that have no effect:
        /// - <see cref="CompositeSessionMode.SessionComparison"/>
        /// </summary>
        /// <value>The mode currently in use.</value>
        CompositeSessionMode Mode { get; set; }

        /// <summary>
        /// Complete list of parameters that can be used in expression, with values taken from the underlying sessions.
        /// </summary>
        /// <remarks>
        /// Do not alter the content of this collection, use the method <see cref="ICompositeSession.LoadParameters"/> to append the list of parameters.
        /// </remarks>
        IDictionary<SessionKey, ReadOnlyCollection<ParameterBase>> Parameters { get; }

        /// <summary>
        /// Gets the session that is primarily in use.
        /// </summary>
        SessionBase PrimarySession { get; }

        /// <summary>
        /// Direct access to the underlying SqlRace sessions.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Do not add or remove sessions without refreshing the composite telemetry instance afterwards so that the instance can synchronize all objects.
        /// Do not alter the contents of any of the instances retrieved from this property, use the methods provided by this class instead if you have to alter anything.
        /// </para>
        /// </remarks>
        List<ICompositeSessionInfo> Sessions { get; }

        /// <summary>
        /// The start time is the minimum session start time of all the underlying sessions.
        /// </summary>
        long StartTime { get; }

        /// <summary>
        /// Gets the time range of the secondary agnostic of the primary session.
        /// </summary>
        TimeRange TimeRange { get; }

        /// <summary>
        /// Gets the mapper name.
        /// </summary>
        string XAxisParameter { get; }

        /// <summary>
        /// Adds the specified telemetry session to this container.
        /// <para>
        /// This method will throw ArgumentException if a session with the key of the specified session already exists in this container.
        /// </para>
        /// </summary>
        /// <param name="session">The session to add.</param>
        void Add(IClientSession session);

        /// <summary>
        /// Adds user specified SessionSummary
        /// </summary>
        /// <param name="sessionSummary">The user specified SessionSummary object</param>
        void Add(SessionSummary sessionSummary);

        /// <summary>
        /// Add a collection of telemetry sessions asynchronously to this instance.
        /// </summary>
        /// <param name="sessionsToAdd">The enumerable of sessions to add.</param>
        void Add(IEnumerable<IClientSession> sessionsToAdd);

        /// <summary>
        /// Adds the specified collection of session summaries to this composite session.
        /// </summary>
        /// <param name="summaries">The summaries to be added</param>
        void Add(IEnumerable<SessionSummary> summaries);

        /// <summary>
        /// Returns the true of one of the underlying sessions has a parameter with the specified identifier.
        /// </summary>
        /// <param name="parameterIdentifier">The parameter identifier.</param>
        bool ContainsParameter(string parameterIdentifier);

        /// <summary>
        /// Creates a new Parameter Data Access instance using Composite Telemetry Container framework.
        /// </summary>
        /// <param name="parameterIdentifier">The unique parameter identifier.</param>
        ICompositeParameterDataAccess CreateParameterDataAccess(string parameterIdentifier);

        /// <summary>
        /// Disables the underlying session so that it cannot be used to provide data for parameters in this container.
        /// </summary>
        /// <param name="key">The session key of the session to disable.</param>
        void DisableUnderlyingSession(SessionKey key);

        /// <summary>
        /// Enables the underlying session so that it can be used to provide data for parameters in this container.
        /// </summary>
        /// <param name="key">The session key of the session to enable.</param>
        void EnableUnderlyingSession(SessionKey key);
        
        /// <summary>
        /// Returns the lap corresponding to the specified composite timestamp.
        /// </summary>
        /// <param name="timestamp">The timestamp expressed in the time base of the master session.</param>
        ILap GetLapBasedOnTimestamp(long timestamp);

        /// <summary>
        /// Retrieves all data for the parameters supplied.
        /// </summary>
        /// <param name="startTime">The start time for the data to retrieve.</param>
        /// <param name="endTime">The end time for the data to retrieve.</param>
        Dictionary<SessionKey, IEnumerable<IErrorData>> GetErrorData(long startTime, long endTime);

        /// <summary>
        /// Retrieves the errors for the parameters within supplied application groups and time range.
        /// </summary>
        /// <param name="startTime">The start time for the data to retrieve.</param>
        /// <param name="endTime">The end time for the data to retrieve.</param>
        /// <param name="groups">The list of application groups to search on.</param>
        Dictionary<SessionKey, IEnumerable<IErrorData>> GetErrorDataForApplicationGroups(long startTime, long endTime, IEnumerable<string> groups);

        /// <summary>
        /// Retrieves the error for the parameters identifier supplied.
        /// </summary>
        /// <param name="startTime">The start time for the data to retrieve.</param>
        /// <param name="endTime">The end time for the data to retrieve.</param>
        /// <param name="identifiers">The list of identifiers to search for errors.</param>
        Dictionary<SessionKey, IEnumerable<IErrorData>> GetErrorDataForIdentifiers(long startTime, long endTime, IEnumerable<string> identifiers);

        /// <summary>
        /// Obtain events occurring within the time range.
        /// </summary>
        /// <param name="startTime">On or after this time the events will included.</param>
        /// <param name="endTime">On or before this time the events will included.</param>
        /// <exception cref="ArgumentException">Is thrown when the endTime is less than the startTime.  </exception>
        Dictionary<SessionKey, IList<Event>> GetEvents(long startTime, long endTime);

        /// <summary>
        /// Obtain laps occurring within the time range.
        /// </summary>
        /// <param name="startTime">On or after this time the laps will included.</param>
        /// <param name="endTime">On or before this time the laps will included.</param>
        /// <exception cref="ArgumentException">Is thrown when the endTime is less than the startTime.  </exception>
        Dictionary<SessionKey, IEnumerable<Lap>> GetLaps(long startTime, long endTime);

        /// <summary>
        /// Gets the parameters for a group.
        /// </summary>
        /// <param name="group">The group to retrieve parameters from.</param>
        IDictionary<SessionKey, IReadOnlyList<ParameterBase>> GetParametersForGroup(string group);

        /// <summary>
        /// Indicates a time period has error at the supplied identifier.
        /// </summary>
        /// <param name="identifier">The identifier to search for errors.</param>
        /// <param name="time">The time period within the session.</param>
        /// <returns>True if an error is present.</returns>
        Dictionary<SessionKey, bool> IsInError(string identifier, long time);

        /// <summary>
        /// Loads the session specified and then adds it to this container. This is a blocking action and the caller will not return until the session has been added.
        /// </summary>
        /// <param name="sessionKey">Unique key of the session to load.</param>
        /// <param name="connectionString">Connection information (the format will differ on session type).</param>
        IClientSession LoadAndAdd(SessionKey sessionKey, string connectionString);

        /// <summary>
        /// Asks the underlying sessions to complete load of configuration, if needed.
        /// This is normally only needed if the composite telemetry is created with no configuration load.
        /// </summary>
        /// <param name="sessionKey">Null for all underlying sessions.</param>
        void LoadConfiguration(SessionKey sessionKey);

        /// <summary>
        /// Loads definitions and optionally also indexing information for the specified parameter identifiers from the underlying SqlRace sessions.
        /// Only parameter identifiers that have not already been loaded are processed.
        /// </summary>
        /// <param name="parameterIdentifiers">The parameter identifiers.</param>
        void LoadParameters(IEnumerable<string> parameterIdentifiers);

        /// <summary>
        /// Promotes the session for the specified session key to the primary session of this instance.
        /// The composite session with the earliest absolute time is always associated with first element in the Sessions collection and is considered the master session.
        /// </summary>
        /// <param name="key">Session's unique key.</param>
        /// <returns>The original primary session.</returns>
        SessionBase PromoteToPrimary(SessionKey key);

        /// <summary>
        /// Remove the specified sessionKey from this composite session.
        /// If the session key is related to a file session, the data processing for the session will be disposed.
        /// </summary>
        /// <param name="key">Session's unique key.</param>
        /// <remarks>
        /// This method will dispose of the data processing for file sessions so that the file session will no longer appear to be open in the system.
        /// This method will attempt to dispose of the primary session when there is a multiple underlying sessions. But will not dispose the Primary session if this is te only session in the composite session.
        /// </remarks>
        bool Remove(SessionKey key);

        /// <summary>
        /// Removes the specified collection of sessions from this instance.
        /// </summary>
        /// <param name="sessionsToRemove">Collection of sessions to remove</param>
        IEnumerable<SessionKey> Remove(IEnumerable<IClientSession> sessionsToRemove);

        /// <summary>
        /// Removes the specified collection of sessions from this instance.
        /// </summary>
        /// <param name="sessionsToRemove">Collection of session keys to remove</param>
        IEnumerable<SessionKey> Remove(IEnumerable<SessionKey> sessionsToRemove);

        /// <summary>
        /// Sets a value indicating whether the composite compose sessions to have equal durations.
        /// If true, the other sessions will be fitted to the length of the primary session.
        /// </summary>
        /// <param name="autoFit">if set to <c>true</c>, fit the lap data accessors to equal length.</param>
        void SetAutoFit(bool autoFit);

        /// <summary>
        /// Sets the limit for how far the data may be stretched.
        /// </summary>
        /// <param name="autoFitLimit">The auto fit limit.</param>
        void SetAutoFitLimit(double autoFitLimit);

        /// <summary>
        /// The default session offset value used for aligning all the sessions to the primary session.
        /// </summary>
        void SetDefaultSessionStartTimeOffset(long masterSessionStartTime);

        /// <summary>
        /// Configures this instance with the specified offset.
        /// </summary>
        /// <param name="offset">Offset in milliseconds.</param>
        void SetOffsetValue(long offset);

        /// <summary>
        /// Configures this instance with the specified offset.
        /// </summary>
        /// <param name="offset">Offset in % of the total session length.</param>
        void SetOffsetValue(double offset);

        /// <summary>
        /// Configures this instance with the mapper.
        /// </summary>
        /// <param name="identifier"> Parameter identifier for the X axis</param>
        void SetXAxisParameter(string identifier);

        /// <summary>
        /// Method to enable or disable this container, so that the composite parameters do or do not operate.
        /// </summary>
        /// <param name="enabled">If true, the composite container will be enabled.</param>
        void SetEnabled(bool enabled);

        /// <summary>
        /// Gets the fastest lap of the underlying sessions.
        /// </summary>
        ILap GetFastestLap();

        /// <summary>
        /// Gets the session key for the session containing the fastest lap.
        /// </summary>
        /// <remarks>Will return Empty if the fastest lap is not found.</remarks>
        SessionKey GetSessionContainingFastestLap();

        /// <summary>
        /// Occurs when this instance has been disposed.
        /// </summary>
        event EventHandler OnDisposed;
    }
}
