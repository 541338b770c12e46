/*
 * Pairs a session event handler with the SessionEventArgs it will receive and fills the args'
 * details dictionary with an entity count. For configuration sets, the dictionary also holds the
 * application groups. Merge folds more configuration sets into the same args, so several sets can
 * be reported through a single RaiseConfigurationEvent call. The two public key constants are the
 * names under which these values are stored in, and read back from, EventDetails.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain
{
    internal sealed class SessionEventInformation
    {
        public const string NewEntityCount = "NewEntityCount";
        public const string ApplicationGroupKey = "ApplicationGroups";

        public SessionEventArgs Args { get; private set; }

        public EventHandler<SessionEventArgs> Handler { get; private set; }

        public SessionEventInformation(SessionKey sessionKey, EventHandler<SessionEventArgs> handler, SessionEventType sessionEventType, long newEntityCount)
        {
            Handler = handler;

            // Only the count is stored here, with no group list, so a later Merge starts from an
            // empty set of groups.
            var eventDetails = new Dictionary<string, object> { { NewEntityCount, newEntityCount } };
            Args = new SessionEventArgs(sessionEventType, sessionKey, eventDetails);
        }

        public SessionEventInformation(SessionKey sessionKey, EventHandler<SessionEventArgs> handler, SessionEventType sessionEventType, ConfigurationSet configurationSet)
        {
            Handler = handler;

            // ToList copies the groups as they are at construction, so later changes to the
            // configuration set do not alter the event details.
            var eventDetails = new Dictionary<string, object>
            {
                { ApplicationGroupKey, configurationSet.ApplicationGroups.ToList() },
                { NewEntityCount, GetEntityCount(configurationSet, sessionEventType) }
            };
            Args = new SessionEventArgs(sessionEventType, sessionKey, eventDetails);
        }

        internal void Merge(ConfigurationSet configurationSet)
        {
            var eventType = Args.EventType;

            // GetProperty returns the default value for a missing key, so a missing group list
            // becomes an empty array and a missing count becomes 0.
            var existingApplicationGroups = Args.GetProperty<IEnumerable<ApplicationGroup>>(ApplicationGroupKey) ?? new ApplicationGroup[] { };
            var existingEntityCount = Args.GetProperty<long>(NewEntityCount);

            // Existing groups come first, then the new set's groups, and duplicates are dropped
            // using ApplicationGroupEqualityComparer.
            var groups = existingApplicationGroups
                .Concat(configurationSet.ApplicationGroups)
                .Distinct(new ApplicationGroupEqualityComparer())
                .ToList();

            // For example, ParametersAdded with an existing count of 5, merged with a set holding
            // 3 parameters, gives 8.
            var entityCount = existingEntityCount + GetEntityCount(configurationSet, eventType);

            // A sum would count groups shared between sets twice, so here the count is the number
            // of distinct groups: existing {A,B} merged with {B,C} gives 3, not 4.
            if (eventType == SessionEventType.ApplicationGroupsAdded)
            {
                entityCount = groups.Count;
            }

            Args.EventDetails[ApplicationGroupKey] = groups;
            Args.EventDetails[NewEntityCount] = entityCount;
        }

        /// <summary>
        /// ConfigurationProcessed counts each set as 1, so merging two sets gives 2; any other
        /// event type counts 0.
        /// </summary>
        private static long GetEntityCount(ConfigurationSet configurationSet, SessionEventType eventType)
        {
            switch (eventType)
            {
                case SessionEventType.ApplicationGroupsAdded:
                    return configurationSet.ApplicationGroups.Count();
                case SessionEventType.ParametersAdded:
                    return configurationSet.Parameters.Count();
                case SessionEventType.ConfigurationProcessed:
                    return 1;
                case SessionEventType.ChannelsAdded:
                    return configurationSet.Channels.Count();
                case SessionEventType.ConversionsAdded:
                    return configurationSet.Conversions.Count();
                case SessionEventType.ErrorDefinitionAdded:
                    return configurationSet.ErrorDefinitions.Count();
                case SessionEventType.EventDefinitionsAdded:
                    return configurationSet.EventDefinitions.Count();
                default:
                    return 0;
            }
        }

        /// <summary>
        /// A null handler does nothing, and exceptions from the handler are logged as warnings and
        /// swallowed so the caller carries on. The sender passed to the handler is this object, not
        /// the session.
        /// </summary>
        internal void RaiseConfigurationEvent()
        {
            try
            {
                Handler?.Invoke(this, Args);
            }
            catch (Exception ex)
            {
                Log.Warn("Exception in Session.RaiseConfigurationEvent: {0}", ex);
            }
        }
    }
}
