/*
 * Turns alarm triggers into session events. RaiseEvent finds the composite session from the
 * container and composite session identifiers, then picks the session controller whose time span
 * contains the timestamp. It gets or creates an event definition keyed by that session, the
 * priority and the group-qualified alarm name. Definitions are cached in a local store guarded by
 * a lock. The event is then added to the composite session at the timestamp.
 */
using System;
using System.Linq;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Properties;
using ZenteRix.Plugins.Alarm.Stores;
using SELNEVO.Core;

namespace ZenteRix.Plugins.Alarm.Services
{
    internal class AlarmSessionEventService : IAlarmSessionEventService
    {
        /// <summary>
        /// Passed to AddEventDefinition, so every definition created here asks not to be persisted.
        /// </summary>
        private const bool ShouldPersistEvents = false;
        private readonly IAlarmGroupStore alarmGroupStore;
        private readonly IStore<EventDefinitionInfo> eventDefinitionStore;
        /// <summary>
        /// Resolved on first use through the sessionEventService property, not in the constructor.
        /// </summary>
        private readonly Lazy<ISessionEventService> lazySessionEventService;
        private readonly ILogger logger;
        private readonly ISessionService sessionService;

        // ReSharper disable once SuggestBaseTypeForParameter
        public AlarmSessionEventService(Lazy<ISessionEventService> sessionEventService, ILogger logger, ISessionService sessionService, IAlarmGroupStore alarmGroupStore)
        {
            lazySessionEventService = sessionEventService;
            this.logger = logger;
            this.sessionService = sessionService;
            this.alarmGroupStore = alarmGroupStore;

            eventDefinitionStore = new UniqueStore<EventDefinitionInfo>();
        }

        private ISessionEventService sessionEventService => lazySessionEventService.Value;

        #region Implementation of IAlarmSessionEventService

        public void RaiseEvent(AlarmDefinition alarmDefinition, CompositeSessionContainerIdentifier containerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier, long timestamp)
        {
            if (!alarmDefinition.RaiseEvent)
            {
                return;
            }

            EventPriority priority = ConvertPriority(alarmDefinition.Priority);
            EventDefinitionInfo eventDefinitionInfo;

            ICompositeSessionController compositeSessionController = GetCompositeSessionController(containerIdentifier, compositeSessionIdentifier);

            // No event is raised when the composite session is unknown or has no session
            // controllers to attach a definition to.
            if (compositeSessionController == null || !compositeSessionController.SessionControllers.Any())
            {
                return;
            }

            AlarmGroup alarmGroup = alarmGroupStore.Elements.FirstOrDefault(x => x.Guid == alarmDefinition.GroupGuid);

            // For group Engine and alarm Overheat the description is Engine:Overheat, and an
            // unknown group gives ?:Overheat. The description is part of the cache key below.
            string description = (alarmGroup?.Name ?? "?") + ":" + alarmDefinition.Name;

            // The lock makes the lookup and the add one step, so concurrent calls with the same
            // key create one definition, not two.
            lock (eventDefinitionStore)
            {
                // Both ends are inclusive, so a timestamp equal to one session's EndTime and the
                // next one's StartTime goes to whichever comes first in the list.
                ISessionController session = compositeSessionController.SessionControllers.FirstOrDefault(s => timestamp >= s.StartTime && timestamp <= s.EndTime);

                if (session == null)
                {
                    logger.Error("Failed to create EventDefinition - could not find session for the given timestamp within composite sessions.");
                    return;
                }

                // A definition is reused only when priority, session key and description all
                // match. The same alarm at a different priority gets its own definition.
                eventDefinitionInfo = eventDefinitionStore.Elements.FirstOrDefault(x => x.EventDefinition.Priority == priority && x.SessionKey.Equals(session.Key) && x.EventDefinition.Description.Equals(description));

                if (eventDefinitionInfo == null)
                {
                    IEventDefinition eventDefinition = sessionEventService.AddEventDefinition(session.Key, description, Resources.RaisedEventGroup, priority, ShouldPersistEvents);

                    if (eventDefinition == null)
                    {
                        logger.Error("Failed to create EventDefinition");
                        return;
                    }

                    eventDefinitionInfo = new EventDefinitionInfo(eventDefinition, session.Key);
                    eventDefinitionStore.Add(eventDefinitionInfo);
                }
            }

            // Added outside the lock, against the composite session key rather than the session
            // key used for the definition.
            sessionEventService.AddEvent(compositeSessionController.Key, eventDefinitionInfo.EventDefinition.EventDefinitionId, timestamp);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Low and any value without a case map to EventPriority.Low.
        /// </summary>
        private static EventPriority ConvertPriority(PriorityType priorityType)
        {
            switch (priorityType)
            {
                case PriorityType.High:
                    return EventPriority.High;
                case PriorityType.Medium:
                    return EventPriority.Medium;
                case PriorityType.Low:
                default:
                    return EventPriority.Low;
            }
        }

        /// <summary>
        /// Returns null through the null-conditional chain when the container is missing or its
        /// CompositeSessions is null.
        /// </summary>
        private ICompositeSessionController GetCompositeSessionController(CompositeSessionContainerIdentifier containerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier)
        {
            return sessionService.CompositeSessionContainerControllers
                                 .FirstOrDefault(x => x.InstanceIdentifier.Equals(containerIdentifier))
                                 ?.CompositeSessions?.FirstOrDefault(x => x.InstanceIdentifier.Equals(compositeSessionIdentifier));
        }

        #endregion

        #region Nested

        /// <summary>
        /// Cache entry pairing a created definition with the session key it was created for, used
        /// in the lookup in RaiseEvent.
        /// </summary>
        private class EventDefinitionInfo
        {
            public EventDefinitionInfo(IEventDefinition eventDefinition, SessionKey sessionKey)
            {
                EventDefinition = eventDefinition;
                SessionKey = sessionKey;
            }

            public SessionKey SessionKey { get; }
            public IEventDefinition EventDefinition { get; }
        }

        #endregion
    }
}
