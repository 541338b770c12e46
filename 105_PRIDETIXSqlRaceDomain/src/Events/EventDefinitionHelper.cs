/*
 * Creates event definitions on a session, together with the supporting pieces each definition
 * needs. It adds an application group when the session has none of that name, and a text
 * conversion named after the group. All of these go into one configuration set, persistent or
 * transient as the caller asks, and Commit is called only after the definition is added.
 * TryGetOrCreateEventDefinition first reuses a definition it recognises by id range and
 * description prefix; AddNewEventDefinition always creates a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Events
{
    internal sealed class EventDefinitionHelper
    {
        /// <summary>
        /// Puts an existing or newly created definition in newDefinition. The int type is cast to
        /// EventPriorityType with no range check.
        /// </summary>
        public static bool TryGetOrCreateEventDefinition(ISessionInternal session, string eventName,
            string description, string groupName, int type, bool shouldPersist, out EventDefinition newDefinition)
        {
            // Looks for the first definition with an id of 500000 or more whose description begins
            // with the event name followed by a colon. That matches the eventName:description form
            // built below.
            var eventDefinitionFound = session.EventDefinitions.FirstOrDefault(
                ed => EventDefinitionAlreadyAddedBySetEventProcessor(eventName, ed)
            );

            if (eventDefinitionFound != null)
            {
                newDefinition = eventDefinitionFound;
                return true;
            }

            // Only reached when no match is found.
            ConfigurationSet configSet = GetConfigurationSet(session, shouldPersist);

            SetupApplicationGroup(session, configSet, groupName);

            // For group Timing, the conversion is named CONV_NULL:Timing:SetEvent, so every call
            // for the same group builds the same conversion name.
            string conversionName = $"CONV_NULL:{groupName}:SetEvent";
            SetupConversion(configSet, conversionName);

            // This eventName:description form is what the reuse check recognises on later calls.
            // For example, Lap and Start give Lap:Start.
            string eventNameAndDescription = $"{eventName}:{description}";

            newDefinition = SetupEventDefinition(session,
                                                 configSet,
                                                 eventNameAndDescription,
                                                 groupName,
                                                 (EventPriorityType) type,
                                                 conversionName);

            // Commit runs once the group, conversion and definition have all been added to the
            // set.
            configSet.Commit();

            // Both a reused definition and a newly built one report true.
            return newDefinition != null;
        }

        /// <summary>
        /// Prefix match is ordinal and case-sensitive and includes the ':' separator, so "Lap" does
        /// not match a definition described "Lap2:...".
        /// </summary>
        private static bool EventDefinitionAlreadyAddedBySetEventProcessor(string eventName, EventDefinition eventDef) =>
            eventDef.EventDefinitionId >= 500000
            && eventDef.Description.StartsWith(eventName + ":", StringComparison.Ordinal);

        /// <summary>
        /// Skips the reuse check, so every call adds another definition. It is transient unless
        /// shouldPersist is true.
        /// </summary>
        public static EventDefinition AddNewEventDefinition(ISessionInternal session, string description,
                                                            string groupName, EventPriorityType priority,
                                                            bool shouldPersist = false)
        {
            ConfigurationSet configSet = GetConfigurationSet(session, shouldPersist);

            SetupApplicationGroup(session, configSet, groupName);

            // The conversion name carries the priority's enum name instead of SetEvent, so each
            // pairing of group and priority has its own name.
            string conversionName = $"CONV_NULL:{groupName}:{priority}";
            SetupConversion(configSet, conversionName);

            EventDefinition eventDefinition = SetupEventDefinition(session,
                                                                   configSet,
                                                                   description,
                                                                   groupName,
                                                                   priority,
                                                                   conversionName);

            configSet.Commit();

            return eventDefinition;
        }

        private static EventDefinition SetupEventDefinition(ISessionInternal session, ConfigurationSet configSet, string description,
                                                            string group, EventPriorityType priority, string conversionName)
        {
            // The id comes from the session's counter for generated events. The description is
            // stored as given, with the single conversion name as its only conversion.
            var newEventDefinition = new EventDefinition(session.GetNextEventIdForGeneratedEvents(), description, priority,
                new List<string> { conversionName }, group);

            var eventDefinitions = new List<EventDefinition> { newEventDefinition };

            configSet.AddEventDefinitions(eventDefinitions);

            return newEventDefinition;
        }

        private static void SetupConversion(ConfigurationSet configSet, string conversionName)
        {
            // The conversion lists one contributing output id of 0 and one empty dependant group,
            // and leaves its text fields empty.
            var contributingOutputIds = new double[] { 0 };
            var dependantParameterGroups = new[] { string.Empty };

            var newConversion = new TextConversion(conversionName, string.Empty, string.Empty,
                                                   contributingOutputIds, dependantParameterGroups, string.Empty);

            configSet.AddConversion(newConversion);
        }

        private static ConfigurationSet GetConfigurationSet(ISessionInternal session, bool shouldPersist) =>
            shouldPersist ? session.CreateConfiguration() : session.CreateTransientConfiguration();

        private static void SetupApplicationGroup(ISessionInternal session, ConfigurationSet configSet, string group)
        {
            // The group is found by exact name among the groups already on the session. A new
            // group is only added when none matches.
            var applicationGroup = session.ApplicationGroups.FirstOrDefault(x => x.Name == group);

            if (applicationGroup == null)
            {
                // The group name is used for both constructor arguments.
                applicationGroup = new ApplicationGroup(group, group);
                configSet.AddGroup(applicationGroup);
            }
        }
    }
}
