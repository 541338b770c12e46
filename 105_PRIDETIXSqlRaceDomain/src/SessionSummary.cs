using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using SELNEVO.Core;
using SELNEVO.Core.Extensions;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Repositories;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Items;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Contains summary information for an individual session. This class does not contain 
    /// any time-series data, instead, it provides metadata about the session.
    /// </summary>
    public class SessionSummary : ISessionSummary
    {
        /// <summary>
        /// Replaced wholesale by the internal constructors and by SetConnectionContext, so it
        /// always describes where this session's items are read from and written to.
        /// </summary>
        private ISessionContext sessionContext;
        private SessionDataItemsCollection<SessionDataItem> sessionItems;
        private IList<Lap> laps;
        private IList<Constant> constants;
        private long endTime;
        /// <summary>
        /// Start as unpersisted collections, so Associates and ExtendedAssociates are never null
        /// before SetAssociates is called.
        /// </summary>
        private IAssociateCollection associates = new UnpersistedAssociateCollection();
        private IExtendedAssociateCollection extendedAssociates = new UnpersistedExtendedAssociateCollection();

        /// <summary>
        /// Constructor for the SessionSummary class
        /// </summary>
        /// <param name="sessionKey">The session key</param>
        public SessionSummary(SessionKey sessionKey)
        {
            // Only the key is set here; laps, constants and session items stay null until the
            // matching Set methods are called.
            this.Key = sessionKey;
        }

        /// <summary>
        /// Constructor for the SessionSummary class used when the information is read from a database
        /// </summary>
        internal SessionSummary(ISessionContext sessionContext, string identifier, DateTime timeOfRecording, 
                                string sessionType, long startTime, long endTime, string versionUsedToRecord, string timeZone) 
            : this(sessionContext.SessionId, sessionContext.SessionKey, sessionContext.MinimumVersionToRead, identifier, 
                   timeOfRecording, sessionType, startTime, endTime, versionUsedToRecord, SessionState.Historical, null, timeZone)
        {
            // Overrides the default SessionContext created by the chained constructor, so a
            // database-read summary keeps the context it was loaded through.
            this.sessionContext = sessionContext;
        }

        internal SessionSummary(int sessionId, SessionKey sessionKey, string minimumVersionToRead, string identifier, DateTime timeOfRecording, 
                                string sessionType, long startTime, long endTime, string versionUsedToRecord,
                                SessionState state, IPEndPoint serverIpEndPoint, string timeZone)
        {
            this.Id = sessionId;
            this.Key = sessionKey;
            this.MinimumVersionToRead = minimumVersionToRead;
            this.Identifier = identifier;
            this.TimeOfRecording = timeOfRecording;
            this.SessionType = sessionType;
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.VersionUsedToRecord = versionUsedToRecord;
            this.State = state;
            this.ServerIPEndPoint = serverIpEndPoint;
            this.TimeZone = timeZone;
            // Sessions built without a connection still get a default context, so SessionContext
            // is never null after construction.
            sessionContext = new SessionContext();
        }

        internal SessionSummary(FileSessionSummary fileSessionSummary, ConnectionContextBase connectionContext)
        {
            this.Id = fileSessionSummary.SessionId;
            this.Key = fileSessionSummary.Key;
            // The minimum version to read comes from the connection's database version, not from
            // the file summary.
            this.MinimumVersionToRead = connectionContext.DatabaseVersion;
            this.Identifier = fileSessionSummary.Identifier;
            this.TimeOfRecording = fileSessionSummary.TimeOfRecording;
            this.SessionType = fileSessionSummary.SessionType;
            this.StartTime = fileSessionSummary.StartTime;
            this.EndTime = fileSessionSummary.EndTime;
            this.VersionUsedToRecord = fileSessionSummary.VersionUsedToRecord;
            this.State = fileSessionSummary.State;
            this.ServerIPEndPoint = null;
            this.FileSessionPath = fileSessionSummary.FileSessionPath;
            sessionContext = new SessionContext(this.Id, this.Key, connectionContext);
            laps = fileSessionSummary.Laps;
            constants = fileSessionSummary.Constants;
            // No repository or event aggregator is passed, so the file session's items are wrapped
            // without a persistence target.
            SetSessionItems(null, fileSessionSummary.Items, null);
        }

        /// <summary>
        /// Gets the session key
        /// </summary>
        public SessionKey Key { get; protected set; }

        /// <summary>
        /// Gets the identifier, a human-readable string that uniquely identifies the session (distinguishing it from other sessions)
        /// </summary>
        public string Identifier { get; protected set; }

        /// <summary>
        /// Gets the time of recording
        /// </summary>
        public DateTime TimeOfRecording { get; protected set; }

        /// <summary>
        /// Gets the Local Time of recording, based on the TimeZone and the recording TIME on the File/Server
        /// </summary>
        public DateTime LocalTimeOfRecording
        {
            get
            {
                // Only the base UTC offset is applied, so daylight saving is ignored; for example
                // a +01:00 base offset always adds one hour, whatever the season.
                return TimeOfRecording.Add(this.TimeZone.GetTimeZoneInfo().BaseUtcOffset);
            }
        }
        /// <summary>
        /// Gets or sets the Time zone
        /// </summary>
        public string TimeZone { get; internal set; }
        /// <summary>
        /// Gets the Type of Session that is being stored
        /// </summary>
        public string SessionType { get; protected set; }

        /// <summary>
        /// Gets the absolute start time of the session
        /// </summary>
        public long StartTime { get; protected set; }
        
        /// <summary>
        /// Gets the absolute end time of the session. Dynamic sessions may be long-lived, so the session end time may alter over time.
        /// </summary>
        public long EndTime
        {
            get
            {
                // While a session is active, a lap can start after the stored end time, so the end
                // time is pushed forward to the last lap's start. Example: endTime 500 and last
                // lap start 800 gives 800.
                if (State == SessionState.Live)
                {
                    if (laps != null && laps.Count > 0)
                        return Math.Max(laps.Last().StartTime, endTime);
                }
                return endTime;
            }
            protected set
            {
                endTime = value;
            }
        }

        /// <summary>
        /// Get the data items on this Session
        /// </summary>
        public IPersistableCollection<SessionDataItem> Items
        {
            get { return sessionItems; }
        }

        /// <summary>
        /// Get the 'Laps' object on this Session
        /// </summary>
        public ReadOnlyCollection<Lap> Laps
        {
            get
            {
                // Each call returns a new read-only snapshot, so later changes to the laps list
                // are not seen by earlier callers.
                return laps == null 
                    ? null 
                    : laps.ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Get the 'Constants' object on this Session.
        /// </summary>
        public ReadOnlyCollection<Constant> Constants
        {
            get
            {
                // Read into a local once, so the null check and the copy act on the same list even
                // if SetConstants swaps it meanwhile.
                var constantsList = constants;
                return constantsList == null
                    ? null
                    : constantsList.ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Get the Associated Sessions collection
        /// </summary>
        public IAssociateCollection Associates
        {
            get { return associates; }
        }

        /// <summary>
        /// Gets the Associated Sessions collection with ExtendedInformation
        /// </summary>
        public IExtendedAssociateCollection ExtendedAssociates
        {
            get
            {
                return this.extendedAssociates;
            }
        }

        /// <summary>
        /// Get this Session's server-generated numeric identifier. This may not be unique. 
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Gets the software version used to create the session when it was recorded
        /// </summary>
        public string VersionUsedToRecord { get; protected set; }

        /// <summary>
        /// Gets the minimum software version required to read the session
        /// </summary>
        public string MinimumVersionToRead { get; private set; }

        /// <summary>
        /// Gets the the state of the session - <see cref="SessionState"/>
        /// </summary>
        public SessionState State { get; internal set; }

        /// <summary>
        /// Gets the file session path. This property will be null unless the <see cref="State"/> property returns <see cref="SessionState.File"/>
        /// </summary>
        public string FileSessionPath { get; internal set; }

        /// <summary>
        /// Gets the time for the fastest lap in the session
        /// </summary>
        public long FastestLapTime { get; private set; }

        /// <summary>
        /// Returns a new collection of all session data items attached to this session.
        /// </summary>
        public IList<SessionDataItem> FetchSessionDataItems()
        {
            // Queries the store on every call; this does not return the cached Items collection.
            return DataAccessFactory.GetInstance<IItemsDal<SessionDataItem>>(SessionContext).GetItems(this.Id);
        }

        /// <summary>
        /// Gets the corresponding SessionContext
        /// </summary>
        internal ISessionContext SessionContext
        {
            get { return this.sessionContext; }
        }

        /// <summary>
        /// Gets or sets the associated Server IPEndPoint that hosts this session
        /// </summary>
        internal IPEndPoint ServerIPEndPoint { get; set; }

        internal void SetSessionItems(IBinaryItemRepository<SessionDataItem> sessionItemsRepository, IList<SessionDataItem> items, IEventAggregator eventAggregator)
        {
            sessionItems = new SessionDataItemsCollection<SessionDataItem>(sessionItemsRepository, SessionContext, eventAggregator, items);
        }


        /// <summary>
        /// Recomputes FastestLapTime from scratch each time. If no lap qualifies, or the list is
        /// empty, it stays long.MaxValue.
        /// </summary>
        internal void SetLaps(IList<Lap> lapsForSession)
        {
           // reset this data
           // we pull the end time lazily at runtime so that current laps will always have correct duration
            FastestLapTime = long.MaxValue;

            foreach (var lap in lapsForSession)
            {
                // sets function for getting end time lazily at runtime
                lap.GetSessionEndTime = () => EndTime;

                // Only laps flagged to count and with a measured time take part. On a tie the
                // first lap found is kept because the comparison is strict.
                if (lap.CountForFastestLap && lap.LapTime.HasValue && lap.LapTime.Value < FastestLapTime)
                {
                    FastestLapTime = lap.LapTime.Value;
                }
            }

            this.laps = lapsForSession;
        }

        internal void SetConstants(IList<Constant> constantsForSession)
        {
            constants = constantsForSession;
        }

        internal void SetAssociates(ISessionRepository sessionRepository, IList<SessionKey> associateKeys)
        {
            this.associates = new SessionRepositoryAssociateCollection(sessionRepository, this, associateKeys);
            // The extended collection starts empty because only plain keys are available in this
            // overload.
            this.extendedAssociates = new SessionRepositoryExtendedAssociateCollection(sessionRepository, this, new List<ExtendedAssociate>());
        }

        internal void SetAssociates(ISessionRepository sessionRepository, IList<ExtendedAssociate> associateKeys)
        {
            // Both collections come from the same list, so the plain and extended associates stay
            // consistent.
            this.associates = new SessionRepositoryAssociateCollection(sessionRepository, this, 
                associateKeys.Select(s => s.SessionKey).ToList<SessionKey>());
            this.extendedAssociates = new SessionRepositoryExtendedAssociateCollection(sessionRepository, this, associateKeys);
        }

        internal void SetConnectionContext(ConnectionContextBase remoteConnectionContext)
        {
            // Keeps the Id, Key and minimum version, but points data access at the remote
            // connection.
            this.sessionContext = new SessionContext(this.Id, this.Key, MinimumVersionToRead, remoteConnectionContext);
        }

        /// <summary>
        /// Adds or updates a Sessions Data Item
        /// </summary>
        /// <param name="item">New item to add</param>
        public virtual void AddOrUpdateSessionDataItem(SessionDataItem item)
        {
            // Items are matched by Name, so adding an item whose name already exists replaces the
            // earlier one.
            Items.Overwrite(item, existingItem => existingItem.Name == item.Name);
        }

        /// <summary>
        /// Gets the Connection string to the location of this session
        /// </summary>
        /// <returns>The corresponding connection string</returns>
        public string GetConnectionString()
        {
            // A connection string registered for an active session takes priority over the server
            // endpoint and the stored context.
            var activeConnectionString = SessionManager.CreateSessionManager().GetActiveSessionConnectionString(Key);
            if (activeConnectionString == null)
            {
                if (ServerIPEndPoint != null)
                {
                    return GetRemoteConnectionString();
                }

                // May return null when there is no context.
                return SessionContext?.ConnectionString;
            }

            return activeConnectionString;
        }

        /// <summary>
        /// Gets the remote connection string to the location of this session
        /// </summary>
        /// <returns>The corresponding connection string</returns>
        public string GetRemoteConnectionString()
        {
            if (ServerIPEndPoint == null)
            {
                // Returns an empty string, not null, when no server endpoint is known.
                return string.Empty;
            }

            var connectionString = SessionManager.CreateSessionManager().GetActiveSessionConnectionString(Key) ??
                                   SessionContext.ConnectionString;

            return ConnectionStringParser.BuildRemoteConnectionString(ServerIPEndPoint.Address.ToString(), ServerIPEndPoint.Port, connectionString);
        }

        /// <summary>
        /// Query whether this session is compatible with the currently installed version of the software
        /// </summary>
        /// <returns>Whether this session is compatible with the currently installed version of the software</returns>
        public bool VersionCompatible
        {
            get
            {
                // Throws if MinimumVersionToRead is null or not a valid version string. The check
                // compares against the fixed version 1.57.
                return new Version(this.MinimumVersionToRead) <= new Version("1.57");
            }
        }

        /// <summary>
        /// Data returned in a format for logging
        /// </summary>
        public override string ToString()
        {
            return $"Identifier {Identifier}, Key {Key}, SessionType {SessionType}, State {State}";
        }
    }
}
