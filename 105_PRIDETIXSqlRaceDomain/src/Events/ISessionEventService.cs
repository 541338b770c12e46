/*
 * Adds event definitions and events to the session given by key. A definition takes a description,
 * priority and group, and is returned. Events cite a definition id and timestamp, with optional
 * raw values.
 */
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Events
{
    /// <summary>
    /// Service class for Session events.
    /// </summary>
    public interface ISessionEventService
    {
        void AddEvent(SessionKey sessionKey, int eventDefinitionId, long timestamp, IEnumerable<double> rawData = null);
        EventDefinition AddEventDefinition(SessionKey sessionKey, string description, EventPriorityType priority, string groupName, bool shouldPersist = false);
    }
}
