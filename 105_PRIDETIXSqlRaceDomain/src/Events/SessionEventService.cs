/*
 * Adds events and event definitions to active sessions, which it finds by key through the active
 * session manager. AddEvent writes event data only for generated definitions, those with an id of
 * 500000 or more that exist on an active session. AddEventDefinition wraps the session in an
 * internal proxy and passes creation to EventDefinitionHelper.
 */
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Events
{
    internal class SessionEventService : ISessionEventService
    {
        private readonly IActiveSessionManager activeSessionManager;
        private readonly ISessionInternalProxyFactory sessionInternalProxyFactory;

        public SessionEventService(IActiveSessionManager activeSessionManager, ISessionInternalProxyFactory sessionInternalProxyFactory)
        {
            this.activeSessionManager = activeSessionManager;
            this.sessionInternalProxyFactory = sessionInternalProxyFactory;
        }

        public void AddEvent(SessionKey sessionKey, int eventDefinitionId, long timestamp, IEnumerable<double> rawData = null)
        {
            // Ids below the generated range are ignored without any error. For example, 499999
            // returns before the session is even looked up.
            if (eventDefinitionId < 500000)
            {
                return;
            }

            SessionBase activeSession = activeSessionManager.GetSession(sessionKey);
            // A missing session gives null through ?., which ends in the same silent return as an
            // unknown id.
            EventDefinition definition = activeSession?.EventDefinitions.FirstOrDefault(a => a.EventDefinitionId == eventDefinitionId);

            if (definition == null)
            {
                return;
            }

            // With no raw data, a single value of 0 is recorded.
            IEnumerable<double> rawDataValue = rawData ?? new double[] { 0 };
            activeSession.Events.AddEventData(definition.EventDefinitionId, definition.GroupName, timestamp, rawDataValue.ToList());
        }

        /// <summary>
        /// The definition is transient unless shouldPersist is true.
        /// </summary>
        public EventDefinition AddEventDefinition(SessionKey sessionKey, string description, EventPriorityType priority, string groupName, bool shouldPersist = false)
        {
            SessionBase session = activeSessionManager.GetSession(sessionKey);
            return EventDefinitionHelper.AddNewEventDefinition(sessionInternalProxyFactory.Create(session), description, groupName, priority, shouldPersist);
        }
    }
}
