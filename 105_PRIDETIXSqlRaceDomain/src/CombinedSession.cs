using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Merges several Session objects into one read-only view. Child sessions are only added
    /// through AddSession and are never removed here, so every aggregate keeps growing as sessions
    /// are added.
    /// </summary>
    public class CombinedSession
    {
        private readonly DateTime creationTime;
        private readonly List<Session> childSessions;
        private readonly AggregateLists<EventDefinition> eventDefinitions;
        private readonly AggregateLists<Guid> associates;
        private readonly AggregateLists<SessionDataItem> sessionItems;
        private readonly AggregateLists<ErrorDefinition> errorDefinition;
        private readonly AggregateLists<MapBase> maps;
        private readonly AggregateLists<Constant> constants;
        private readonly AggregateParameterCollection parameters;
        private readonly AggregateLapCollection laps;
        private readonly AggregateEventCollection events;
        private readonly AggregateConversionCollection conversions;

        private readonly IDataProcessorPipeline statisticsPipeline;
        private readonly IDataProcessorPipeline samplePipeline;
        private readonly IDictionary<bool, IDataProcessorPipeline> dataMinMaxPipelines;
        private readonly IDictionary<bool, IDataProcessorPipeline> dataPipelines;
        private readonly IDataProcessorPipelineBuilder pipelineBuilder;

        /// <summary>
        /// Event fired when a CombinedSession is closed
        /// </summary>
        public event EventHandler<CombinedSessionClosedArgs> CombinedSessionClosed;

        /// <summary>
        /// The channel reader is shared by all four pipeline sets, and each pipeline is built once
        /// here. Every ParameterDataAccess created later reuses these same pipelines instead of
        /// building its own.
        /// </summary>
        internal CombinedSession(CombinedChannelDataReader channelDataReader)
        {
            creationTime = SystemTime.Now;
            childSessions = new List<Session>();
            // Events are built over the live childSessions list, so sessions added later are
            // included without a separate AddList call.
            events = new AggregateEventCollection(childSessions);
            eventDefinitions = new AggregateLists<EventDefinition>();
            // Associates are compared by Guid value, so a key that appears in two child sessions
            // is listed once.
            associates = new AggregateLists<Guid>(EqualityComparer<Guid>.Default);
            sessionItems = new AggregateLists<SessionDataItem>();
            errorDefinition = new AggregateLists<ErrorDefinition>();
            maps = new AggregateLists<MapBase>();
            constants = new AggregateLists<Constant>();
            parameters = new AggregateParameterCollection();
            laps = new AggregateLapCollection();
            conversions = new AggregateConversionCollection();

            CombinedChannelDataReader = channelDataReader;

            pipelineBuilder = ServiceLocator.GetInstance<IDataProcessorPipelineBuilder>();

            statisticsPipeline = pipelineBuilder.BuildForStatistics(channelDataReader);
            samplePipeline = pipelineBuilder.BuildForSamples(channelDataReader);
            dataMinMaxPipelines = pipelineBuilder.BuildAllForMinMaxData(channelDataReader);
            dataPipelines = pipelineBuilder.BuildAllForData(channelDataReader);
        }

        /// <summary>
        /// Gets a list of all the parameters in the session
        /// </summary>
        public ReadOnlyCollection<ParameterBase> Parameters
        {
            // Each call returns a new snapshot, so callers cannot change the aggregate through the
            // returned list.
            get { return parameters.Items.ToList().AsReadOnly(); }
        }

        /// <summary>
        /// Gets the earliest start message timestamp in the sessions.
        /// </summary>
        public long StartTime
        {
            // With no child sessions, this returns Int64.MaxValue rather than a real timestamp.
            get {
                long startTime = Int64.MaxValue;

                foreach (Session s in childSessions)
                {
                    startTime = Math.Min(startTime, s.StartTime);
                }

                return startTime;
            }
        }

        /// <summary>
        /// Gets the latest end message timestamp in the sessions.
        /// </summary>
        public long EndTime
        {
            // With no child sessions, this returns Int64.MinValue, so EndTime is then less than
            // StartTime.
            get {
                long endTime = Int64.MinValue;

                foreach (Session s in childSessions)
                {
                    endTime = Math.Max(endTime, s.EndTime);
                }

                return endTime;
            }
        }

        /// <summary>
        /// Returns a list of all event definitions in the session.
        /// </summary>
        public ReadOnlyCollection<EventDefinition> EventDefinitions
        {
            get { return eventDefinitions.UniqueElements.ToList().AsReadOnly(); }
        }

        /// <summary>
        /// Returns a list of all error definitions in the session.
        /// </summary>
        public ReadOnlyCollection<ErrorDefinition> ErrorDefinitions
        {
            get { return errorDefinition.UniqueElements.ToList().AsReadOnly(); }
        }

        /// <summary>
        /// This contains the events recorded during the sessions.
        /// </summary>
        public AggregateEventCollection Events
        {
            get { return events; }
        }

        /// <summary>
        /// Returns a list of all the Laps for all the sessions.
        /// </summary>
        public ReadOnlyCollection<Lap> Laps
        {
            get { return laps.UniqueElements.ToList().AsReadOnly(); }
        }

        /// <summary>
        /// Returns a list of all constants defined in the sessions.
        /// </summary>
        public ReadOnlyCollection<Constant> Constants
        {
            get { return constants.UniqueElements.ToList().AsReadOnly(); }
        }

        /// <summary>
        /// Returns a list of all lap data items for all lap for the sessions.
        /// </summary>
        public ReadOnlyCollection<LapDataItem> LapItems
        {
            get { return laps.LapItems; }
        }

        /// <summary>
        /// Returns a list of all lap maps
        /// </summary>
        public ReadOnlyCollection<LapMapBase> LapMaps
        {
            get { return laps.LapMaps; }
        }

        /// <summary>
        /// Returns a list of all lap constants
        /// </summary>
        public ReadOnlyCollection<LapConstant> LapConstants
        {
            get { return laps.LapConstants; }
        }

        /// <summary>
        /// Get all application groups from the sessions.
        /// </summary>
        public ReadOnlyCollection<ApplicationGroup> ApplicationGroups
        {
            get
            {
                // Groups are first concatenated from every child session and then merged as one
                // sequence. For example, two sessions with 3 and 2 groups pass 5 groups to the
                // merger.
                IEnumerable<ApplicationGroup> applicationGroups = new List<ApplicationGroup>();
                foreach (Session s in childSessions)
                {
                    applicationGroups = applicationGroups.Concat(s.ApplicationGroups);
                }

                return GroupMerger.MergeApplicationGroups(applicationGroups).AsReadOnly();
            }
        }

        /// <summary>
        /// Returns the associates for the session.
        /// </summary>
        public ReadOnlyCollection<Guid> Associates
        {
            get { return associates.UniqueElements.ToList().AsReadOnly(); }
        }

        /// <summary>
        /// Gets the session items of the combined session.
        /// </summary>
        public ReadOnlyCollection<SessionDataItem> Items
        {
            get { return sessionItems.UniqueElements.ToList().AsReadOnly(); }
        }

        /// <summary>
        /// A list of all conversion parameters used in recording the session.
        /// </summary>
        public ReadOnlyCollection<ConversionBase> Conversions
        {
            get { return conversions.Conversions.ToList().AsReadOnly(); }
        }

        /// <summary>
        /// Returns a list of maps 
        /// </summary>
        public ReadOnlyCollection<MapBase> Maps
        {
            get { return maps.UniqueElements.ToList().AsReadOnly(); }
        }

        /// <summary>
        /// Returns the fastest lap
        /// </summary>
        public Lap FastestLap
        {
            get { return laps.FastestLap; }
        }

        /// <summary>
        /// Property to identify combined sessions
        /// </summary>
        public int Id
        {
            // The constant -1 marks this as a combined session. CreateParameterDataAccess relies
            // on it as the fallback session id.
            get { return -1; } 
        }

        /// <summary>
        /// Property to identify combined sessions
        /// </summary>
        public string Description
        {
            get { return "This is a combined session."; }
        }

        /// <summary>
        /// Getter for the time when this object was created
        /// </summary>
        public DateTime TimeOfRecording
        {
            get { return creationTime; }
        }

        /// <summary>
        /// Session channel manager used to access channels
        /// </summary>
        private CombinedChannelDataReader CombinedChannelDataReader { get; set; }

        /// <summary>
        /// Adds a session to the combined session set.
        /// </summary>
        /// <param name="session">The session to be added.</param>
        internal void AddSession(Session session)
        {
            // The session is stored before its collections are added, so Events and Close can
            // already see it.
            childSessions.Add(session);
            parameters.AddList(session.Parameters);
            associates.AddList(session.Associates);
            sessionItems.AddList(session.Items);
            laps.AddList(session.Laps);
            laps.AddLapItems(session.Laps.LapItems);
            laps.AddLapMaps(session.Laps.Maps);
            laps.AddLapConstants(session.Laps.Constants);
            // The debounce period is set once per added session, so the value from the last
            // session added is the one kept.
            laps.SetDebouncePeriod(session.Laps.DebouncePeriod);
            eventDefinitions.AddList(session.EventDefinitions);
            errorDefinition.AddList(session.ErrorDefinitions);
            conversions.AddList(session.Conversions);
            maps.AddList(session.Maps);
            constants.AddList(session.Constants);
        }

        /// <summary>
        /// Creates a parameter data access object for a parameter.
        /// </summary>
        /// <param name="parameter">The parameter to requesy.</param>
        /// <returns>The data access object for that parameter.</returns>
        public ParameterDataAccess CreateParameterDataAccess(CombinedParameter parameter)
        {
            // A parameter with no positive session id is tagged with this combined session's id of
            // -1.
            if (parameter.SessionId <= 0)
            {
                parameter.SessionId = Id;
            }

            ConversionBase conversion = GetConversion(parameter.ConversionFunctionName);
            if (conversion == null)
            {
                throw new ArgumentException(string.Format("Conversion \"{0}\" does not exist. Ensure that the conversion has been added using Session.AddConversion().", parameter));
            }

            // Channels are resolved through the combined reader, so a parameter can draw channels
            // from any child session.
            IEnumerable<IChannel> channels = parameter.Channels.Select(x => x);
            IParameter parameterBase = PdaParameter.CreatePdaParameter(parameter, CombinedChannelDataReader.GetChannels(channels).ToList(), GetConversion);
            var parameterDataAccess = new ParameterDataAccess(parameterBase, CombinedChannelDataReader, statisticsPipeline, samplePipeline,
                                                              dataMinMaxPipelines, dataPipelines);
            return parameterDataAccess;
        }


        /// <summary>
        /// returns a conversion for the given name.
        /// </summary>
        private ConversionBase GetConversion(string conversionFunctionName)
        {
            // First throws InvalidOperationException when no conversion has a matching name. Each
            // call also rebuilds the Conversions snapshot.
            return Conversions.First(c => c.Name == conversionFunctionName);
        }

        /// <summary>
        /// Closes the Combined session
        /// </summary>
        public void Close(IEnumerable<Guid> sessionsToClose)
        {
            // Sessions are closed one at a time in the given order. If a key is not found, the
            // exception stops the loop, so sessions before it stay closed and the closed event is
            // not raised.
            foreach (Guid sessionKey in sessionsToClose)
            {
                Session childSession = childSessions.FirstOrDefault(x => x.Key == sessionKey);

                if (childSession == null)
                {
                    throw new ArgumentException("List of sessions to close contains session key(s) for session not in list of child sessions");
                }

                childSession.Close();
            }

            // The event receives the same sequence the caller passed in, so a lazily evaluated
            // sequence is enumerated a second time here.
            if (CombinedSessionClosed != null)
            {
                CombinedSessionClosed(this, new CombinedSessionClosedArgs(sessionsToClose)); 
            }
        }
    }
}
