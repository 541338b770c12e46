/*
 * Declares the abstract contract for a session: events for configuration, data, lap and status
 * changes, read-only views of its configuration collections, and methods to write channel data and
 * to query parameters, events, errors and laps. The base class implements only a few plain
 * properties (Id, Key, Identifier, State, timing and version fields), and their setters are
 * limited to the assembly or to subclasses. Derived classes supply everything else.
 * SessionConfigurationCombiner reads Key, OriginalIdentifier and SessionType from these sessions
 * when it keeps child session identifiers in step with a main session.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Functions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain
{
    public abstract class SessionBase : ISession
    {
        public abstract event EventHandler<SessionEventArgs> ApplicationGroupsAdded;
        public abstract event EventHandler<SessionEventArgs> ChannelsAdded;
        public abstract event EventHandler<SessionEventArgs> ConfigurationProcessed;
        public abstract event EventHandler<SessionEventArgs> ConversionsAdded;
        public abstract event EventHandler<ItemErrorArgs> ErrorDataAdded;
        public abstract event EventHandler<SessionEventArgs> ErrorDefinitionsAdded;
        public abstract event EventHandler<ItemEventArgs> EventDataAdded;
        public abstract event EventHandler<SessionEventArgs> EventDefinitionsAdded;
        public abstract event EventHandler<SessionEventArgs> FunctionParametersAdded;
        public abstract event EventHandler<SessionEventArgs> FunctionParametersRemoved;
        public abstract event EventHandler<LapEventArgs> LapCompleted;
        public abstract event EventHandler<LapEventArgs> LapStarted;
        public abstract event EventHandler<LapStatisticsEventArgs> LapStatisticsCompleted;
        public abstract event EventHandler<LapStatisticsEventArgs> LapStatisticsPersisted;
        public abstract event EventHandler<ItemEventArgs> MarkerAdded;
        public abstract event EventHandler<MessagingErrorEventArgs> MessagingErrorOccurred;
        public abstract event EventHandler<SessionEventArgs> NewDataArrived;
        public abstract event EventHandler<LapEventArgs> NewFastestLap;
        public abstract event EventHandler<AddChannelDataErrorEventArgs> OnAddChannelDataError;
        public abstract event EventHandler<SessionEventArgs> ParametersAdded;
        public abstract event EventHandler<SessionEventArgs> RdaEventDefinitionsChanged;
        public abstract event EventHandler<SessionEventArgs> RdaParametersChanged;
        public abstract event EventHandler<SessionClosedArgs> SessionClosed;
        public abstract event EventHandler<SessionIdentifierChangedEventArgs> SessionIdentifierChangedEventOccurred;
        public abstract event EventHandler<SessionStartTimeChangedEventArgs> SessionStartTimeChanged;
        public abstract event EventHandler<SessionStatusChangedEventArgs> SessionStatusChangedEventOccurred;
        public abstract event EventHandler<EventArgs> TelemetryStarted;
        public abstract event EventHandler<ItemCanArgs> CanDataAdded;
        public abstract event EventHandler<SessionDetailChangedEventArgs> SessionDetailChangedEventOccurred;
        public abstract event EventHandler<SessionNotAvailableEventArgs> SessionNotAvailableEventOccurred;

        public abstract System.Collections.ObjectModel.ReadOnlyCollection<ApplicationGroup> ApplicationGroups { get; }

        public abstract IAssociateCollection Associates { get; }

        public abstract string ConnectionString { get; }
        public abstract SessionDataItemsCollection<Constant> Constants { get; }

        public abstract System.Collections.ObjectModel.ReadOnlyCollection<ConversionBase> Conversions { get; }

        /// <summary>
        /// Anyone can read this, but only a derived class can assign it. The abstract
        /// SetCoverageCursor below is the public way for callers to move it, and the implementation
        /// decides what value is stored.
        /// </summary>
        public long CoverageCursor { get; protected set; }

        public abstract event EventHandler OnDisposed;

        public abstract long EndTime { get; }

        public abstract System.Collections.ObjectModel.ReadOnlyCollection<ErrorDefinition> ErrorDefinitions { get; }

        public abstract ErrorCollection Errors { get; }

        public abstract System.Collections.ObjectModel.ReadOnlyCollection<EventDefinition> EventDefinitions { get; }

        public abstract EventCollection Events { get; }

        public abstract IExtendedAssociateCollection ExtendedAssociates { get; }

        /// <summary>
        /// Any code in the assembly can read or change this flag. Nothing in this class sets it; it
        /// sits beside the internal abstract InternalDispose.
        /// </summary>
        internal bool Disposed { get; set; }

        ///<summary>
        ///Epoch datetime
        ///</summary>
        public DateTime? EpochDate { get; internal set; }

        ///<summary>
        ///Id from database
        ///</summary>
        public int Id { get; internal set; }

        public abstract Guid InstanceIdentifier { get; }

        public abstract bool IsStartTimeValid { get; }

        public abstract SessionDataItemsCollection<SessionDataItem> Items { get; }

        public abstract ILapCollection LapCollection { get; }

        /// <summary>
        /// Implementers must still provide both the getter and a protected setter, because the
        /// abstract property declares both accessors even though callers are pointed to
        /// LapCollection.
        /// </summary>
        [Obsolete("This property breaks encapsulation and is not immutable. If you capture the instance, it may be replaced by SQL Race at a later stage, and you will have wrong data. Please use LapCollection property instead.")]
        public abstract LapCollection Laps { get; protected set; }

        public abstract MapCollection<MapBase> Maps { get; }

        public abstract PersistableCollection<Marker> Markers { get; }

        /// <summary>
        /// Internal and abstract with a setter: each derived class decides how merged laps are
        /// stored, and only assembly code can replace the list.
        /// </summary>
        internal abstract IList<Lap> MergedLaps { get; set; }

        ///<summary>
        /// Session identifier for displaying
        ///</summary>
        public string Identifier { get; internal set; }

        /// <summary>
        /// SessionConfigurationCombiner splits this on '.' to recover a child's version suffix when
        /// the associate lookup returns nothing, and it rewrites the value when the main session's
        /// original identifier changes. It must be non-null on that fallback path, or Split throws.
        /// </summary>
        internal string OriginalIdentifier { get; set; }

        /// <summary>
        /// The combiner passes a child session's Key to the main session's Associates to look up
        /// the child's version suffix.
        /// </summary>
        public SessionKey Key { get; internal set; }

        public string MinimumVersionToRead { get; internal set; }

        public abstract System.Collections.ObjectModel.ReadOnlyCollection<ParameterBase> Parameters { get; }

        internal Guid SenderId { get; set; }

        internal ISessionContext SessionContext { get; set; }

        /// <summary>
        /// The combiner builds a fallback suffix of SessionType plus ".001" when a child's original
        /// identifier contains no dot.
        /// </summary>
        public string SessionType { get; internal set; }

        ///<summary>
        ///Session state
        ///</summary>
        public SessionState State { get; internal set; }

        public abstract long StartTime { get; }

        public abstract bool TelemetryDataStreamStarted { get; }

        public abstract CanCollection CanData { get; }

        public uint TeamId { get; internal set; }

        ///<summary>
        /// Actual time when session is recorded
        ///</summary>
        public DateTime TimeOfRecording { get; internal set; }

        public string VersionUsedToRecord { get; internal set; }

        public abstract void AddChannelData(uint channelId, long timestamp, int count, byte[] data, bool notifiyClient);

        public abstract void AddChannelData(uint channelId, long timestamp, int count, byte[] data);

        /// <summary>
        /// This overload writes one timestamp across a list of channel ids. The one after next
        /// writes one channel at an array of timestamps and takes channelSizeInBytes explicitly.
        /// </summary>
        public abstract void AddRowData(long timestamp, System.Collections.Generic.IList<uint> channelIds, byte[] data, bool notifyClient);

        public abstract void AddRowData(uint channelId, long[] timestamps, byte[] data, int channelSizeInBytes, bool notifyClient);

        public abstract void AddRowData(long timestamp, System.Collections.Generic.IList<uint> channelIds, byte[] data);

        public abstract string ResolveString(string unresolvedIdentifier);

        public abstract ConfigurationSet CreateConfiguration();

        public abstract ParameterDataAccessBase CreateParameterDataAccess(string parameterIdentifier);

        public abstract ParameterBase GetParameter(string parameterIdentifier);

        public abstract ParameterBase GetParameterOrDefault(string parameterIdentifier);

        public abstract void RecalculateParameters();

        public abstract void AddScalarData(uint channelId, byte[] data);

        public abstract void AddSynchroChannelData(long timestamp, uint channelId, byte sequenceNumber, uint deltaScale, byte[] data);

        /// <summary>
        /// The three parent overloads take progressively more association detail: none, then a name
        /// and version, then a group as well. AssociateWithChild exists only in the fullest form.
        /// </summary>
        public abstract void AssociateWithParent(SessionKey parentSessionKey);

        public abstract void AssociateWithParent(SessionKey parentSessionKey, string associateName, int versionNumber);

        public abstract void AssociateWithParent(SessionKey parentSessionKey, string associateName, string associateGroup, int versionNumber);

        public abstract void AssociateWithChild(SessionKey childSessionKey, string associateName, string associateGroup, int versionNumber);

        public abstract ConversionBase GetConversion(string conversionName);

        /// <summary>
        /// The range queries take long start and end timestamps, like StartTime and EndTime. The
        /// two error-data variants after GetErrorData narrow the same range by application group
        /// names or by identifiers.
        /// </summary>
        public abstract IEnumerable<Event> GetEventData(long startTime, long endTime);

        public abstract IEnumerable<ErrorData> GetErrorData(long startTime, long endTime);

        public abstract IEnumerable<ErrorData> GetErrorDataForApplicationGroups(long startTime, long endTime, IEnumerable<string> groups);

        public abstract IEnumerable<ErrorData> GetErrorDataForIdentifiers(long startTime, long endTime, IEnumerable<string> identifiers);

        public abstract bool ContainsParameter(string parameterIdentifier);

        public abstract ParameterDataAccessBase CreateConstantParameterDataAccess(string constantName);

        public abstract ParameterDataAccessBase CreateParameterDataAccess(string parameterIdentifier, IList<uint> channelIds);

        public abstract void Flush();

        public abstract string GetNextUniqueFunctionId(string parameterId);

        public abstract IReadOnlyList<ParameterBase> GetParametersForGroup(string group);

        public abstract bool GetSessionTransientState();

        public abstract bool IsInError(string identifier, long time);

        public abstract void LoadConfiguration();

        [Obsolete("LoadParameters(IEnumerable<string>) is not implemented and will be removed in a future version")]
        public abstract void LoadParameters(IEnumerable<string> parameterIdentifiers);

        [Obsolete("LoadRemainingParameters() is not implemented and will be removed in a future version")]
        public abstract void LoadRemainingParameters();

        public abstract void MarkSessionAsTransient(bool transient);

        public abstract void RemoveFilter(string filterParameterId);

        public abstract void ResetRowData(uint channelId);

        /// <summary>
        /// SetStartTime, SetEndTime and SetCoverageCursor are the writable counterparts of the
        /// get-only StartTime and EndTime and of CoverageCursor's protected setter.
        /// </summary>
        public abstract void SetCoverageCursor(long timestamp);

        public abstract void SetEndTime(long endTime);

        public abstract void SetStartTime(long startTime);

        /// <summary>
        /// This member, InternalDispose and RecalculateFunction are internal abstract. Only code
        /// that can see internal members can call or override them, so concrete subclasses must
        /// live where those internals are visible.
        /// </summary>
        internal abstract void UpdateRdaSettings(uint applicationId, PRIDETIX.SqlRace.Domain.Infrastructure.RdaSettings rdaSettings);

        public abstract EventDefinition GetEventDefinition(string key);

        internal abstract void InternalDispose();

        internal abstract void RecalculateFunction(IFunctionObject function, IFunctionParameter source);

        public abstract IReadOnlyList<Lap> GetLapsInRange(long startTime, long endTime);
    }
}
