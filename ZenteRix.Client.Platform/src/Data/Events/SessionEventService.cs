using System;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Events;
using PRIDETIX.SqlRace.Enumerators;
using SELNEVO.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Client.Platform.Sessions;
using ISessionEventService = ZenteRix.Api.Data.Events.Interfaces.ISessionEventService;
using IEventDefinition = ZenteRix.Api.Data.Events.Interfaces.IEventDefinition;

namespace ZenteRix.Client.Platform.Data.Events
{
    /// <summary>
    /// <see cref="ISessionEventService"/>: adds event definitions and events to the leading session of a loaded
    /// composite session through SQL Race's session event service.
    /// </summary>
    public sealed class SessionEventService : ISessionEventService
    {
        private readonly ISessionService sessionService;
        private readonly ILogger logger;

        public SessionEventService(ISessionService sessionService, ILogger logger)
        {
            this.sessionService = sessionService;
            this.logger = logger;
        }

        /// <summary>
        /// A new definition on the composite session's leading session; null when no such composite session is loaded.
        /// </summary>
        public IEventDefinition AddEventDefinition(CompositeSessionKey key, long timestamp, string description, string groupName,
            EventPriority eventPriority, bool persist)
        {
            var session = LeadingSessionOf(key);
            if (session == null)
            {
                return null;
            }

            var definition = EventsFactory.CreateSessionEventService().AddEventDefinition(session.Key, description, ToSqlRace(eventPriority), groupName, persist);
            return definition == null ? null : new SqlRaceEventDefinition(definition);
        }

        /// <summary>
        /// A new definition on the loaded session with the key; null when no such session is loaded.
        /// </summary>
        public IEventDefinition AddEventDefinition(SessionKey key, string description, string groupName, EventPriority eventPriority, bool persist)
        {
            var session = sessionService.CompositeSessionContainerControllers.SelectMany(c => c.CompositeSessions)
                .SelectMany(s => s.SessionControllers).OfType<SessionController>().FirstOrDefault(s => s.Key == key);
            if (session == null)
            {
                return null;
            }

            var definition = EventsFactory.CreateSessionEventService().AddEventDefinition(session.Key, description, ToSqlRace(eventPriority), groupName, persist);
            return definition == null ? null : new SqlRaceEventDefinition(definition);
        }

        /// <summary>
        /// Adds the event to the composite session's session that holds the definition (SQL Race records a single
        /// zero for the missing raw data); false when there is none or SQL Race refuses the event.
        /// </summary>
        public bool AddEvent(CompositeSessionKey key, int eventDefinitionId, long timestamp)
        {
            var session = sessionService.CompositeSessionContainerControllers.SelectMany(c => c.CompositeSessions)
                .FirstOrDefault(s => s.Key == key)?.SessionControllers.OfType<SessionController>()
                .FirstOrDefault(s => s.Session.EventDefinitions.Any(d => d.EventDefinitionId == eventDefinitionId));
            return session != null && AddEvent(session, eventDefinitionId, timestamp, null);
        }

        /// <summary>
        /// Adds the event to the composite session's leading session; false when no such composite session is loaded,
        /// its leading session has no definition of the id, or SQL Race refuses the event.
        /// </summary>
        public bool AddEvent(CompositeSessionKey key, int eventDefinitionId, long timestamp, double[] rawData)
        {
            var session = LeadingSessionOf(key);
            if (session == null || session.Session.EventDefinitions.All(d => d.EventDefinitionId != eventDefinitionId))
            {
                return false;
            }

            return AddEvent(session, eventDefinitionId, timestamp, rawData);
        }

        private bool AddEvent(SessionController session, int eventDefinitionId, long timestamp, double[] rawData)
        {
            try
            {
                EventsFactory.CreateSessionEventService().AddEvent(session.Key, eventDefinitionId, timestamp, rawData);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error($"Event {eventDefinitionId} not added to session {session.Key}", ex);
                return false;
            }
        }

        private SessionController LeadingSessionOf(CompositeSessionKey key)
        {
            return sessionService.CompositeSessionContainerControllers.SelectMany(c => c.CompositeSessions)
                .FirstOrDefault(s => s.Key == key)?.SessionControllers.OfType<SessionController>().FirstOrDefault();
        }

        private static EventPriorityType ToSqlRace(EventPriority priority)
        {
            switch (priority)
            {
                case EventPriority.High: return EventPriorityType.High;
                case EventPriority.Medium: return EventPriorityType.Medium;
                case EventPriority.Low: return EventPriorityType.Low;
                default: return EventPriorityType.Debug;
            }
        }
    }
}
