/*
 * Collects the parameters, application groups, event definitions and conversions of one or more
 * sessions into combined lists, and remembers which items came from which session. The constructor
 * seeds everything from one session, and Merge appends another session's SummaryInformation lists,
 * keyed by its SessionKey so that each session is merged at most once. The public properties
 * return the combined lists themselves, so callers see later merges and the clearing done by
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Domain.Collections;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Provides collated metadata about available sessions.
    /// </summary>
    [Obsolete("SessionSummaryInformation is deprecated and will be removed in future releases")]
    public class SessionSummaryInformation : IDisposable
    {
        /// <summary>
        /// Dictionary of sessions that this summary info was built from.
        /// </summary>
        private readonly Dictionary<SessionKey, Session> sessions;

        /// <summary>
        /// Combined lists returned by the public properties; each holds the items of every merged
        /// session in merge order, with duplicates kept.
        /// </summary>
        private readonly List<ParameterBase> parameters;
        private readonly List<ApplicationGroup> applicationGroups;
        private readonly List<EventDefinition> eventDefinitions;
        private readonly List<ConversionBase> conversions;

        /// <summary>
        /// Per-session lists keyed by SessionKey; Merge checks them so that a session's items are
        /// added to the combined lists only once.
        /// </summary>
        private readonly Dictionary<SessionKey, List<ParameterBase>> parametersInternal;
        private readonly Dictionary<SessionKey, List<ApplicationGroup>> applicationGroupsInternal;
        private readonly Dictionary<SessionKey, List<EventDefinition>> eventDefinitionsInternal;
        private readonly Dictionary<SessionKey, List<ConversionBase>> conversionsInternal;

        /// <summary>
        /// Set once Dispose has cleared the collections, so later calls return at once.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initialises a new instance of the SessionSummaryInformation class.
        /// </summary>
        public SessionSummaryInformation(Session session, IEnumerable<ParameterBase> parameters, IEnumerable<ApplicationGroup> applicationGroups, IEnumerable<EventDefinition> eventDefinitions, EventCollection events, IEnumerable<ConversionBase> conversions)
        {
            // A null session fails here on session.Key before any list is built.
            this.sessions = new Dictionary<SessionKey, Session> { { session.Key, session} };

            // ToList copies the sequence, so later changes to the caller's enumerable do not reach
            // this object, and a null argument throws.
            this.parameters = parameters.ToList();
            // The first session's entry is the same List object as the combined list, so every
            // later AddRange in Merge also grows this entry.
            this.parametersInternal = new Dictionary<SessionKey, List<ParameterBase>> { { session.Key, this.parameters } };

            this.applicationGroups = applicationGroups.ToList();
            this.applicationGroupsInternal = new Dictionary<SessionKey, List<ApplicationGroup>> { { session.Key, this.applicationGroups } };

            this.eventDefinitions = eventDefinitions.ToList();
            this.eventDefinitionsInternal = new Dictionary<SessionKey, List<EventDefinition>> { { session.Key, this.eventDefinitions } };

            // Events keeps the collection passed in, and Merge never changes it.
            this.Events = events;

            this.conversions = conversions.ToList();
            this.conversionsInternal = new Dictionary<SessionKey, List<ConversionBase>> { { session.Key, this.conversions } };
        }

        /// <summary>
        /// Gets a collection of parameters.
        /// </summary>
        public IEnumerable<ParameterBase> Parameters { get { return this.parameters; } }

        /// <summary>
        /// Gets a collection of application groups.
        /// </summary>
        public IEnumerable<ApplicationGroup> ApplicationGroups { get { return this.applicationGroups; } }

        /// <summary>
        /// Gets a collection of event definitions.
        /// </summary>
        public IEnumerable<EventDefinition> EventDefinitions { get { return this.eventDefinitions; } }

        /// <summary>
        /// Gets a collection of events.
        /// </summary>
        public EventCollection Events { get; private set; }

        /// <summary>
        /// Gets a collection of conversions.
        /// </summary>
        public IEnumerable<ConversionBase> Conversions { get { return this.conversions; } }

        /// <summary>
        /// Merges new session into session summary.
        /// </summary>
        /// <param name="sessionToMerge"></param>
        /// <returns></returns>
        public SessionSummaryInformation Merge(Session sessionToMerge)
        {
            // A session that is already present, including the one from the constructor, leaves
            // everything unchanged; returning this still allows chained calls.
            if (sessions.ContainsKey(sessionToMerge.Key))
            {
                return this;
            }

            sessions.Add(sessionToMerge.Key, sessionToMerge);

            // The merged session's own SummaryInformation supplies the lists, and each is copied
            // with ToList before it is stored.
            var summaryInformationToMerge = sessionToMerge.SummaryInformation;

            if (!parametersInternal.ContainsKey(sessionToMerge.Key))
            {
                parametersInternal.Add(sessionToMerge.Key, summaryInformationToMerge.Parameters.ToList());
                // Example: with 3 parameters from the first session and 2 from this one,
                // Parameters then yields 5, the new ones after the old.
                parameters.AddRange(parametersInternal[sessionToMerge.Key]);
            }

            if (!applicationGroupsInternal.ContainsKey(sessionToMerge.Key))
            {
                applicationGroupsInternal.Add(sessionToMerge.Key, summaryInformationToMerge.ApplicationGroups.ToList());
                applicationGroups.AddRange(applicationGroupsInternal[sessionToMerge.Key]);
            }

            if (!eventDefinitionsInternal.ContainsKey(sessionToMerge.Key))
            {
                // The indexer assignment here has the same effect as the Add calls above, because
                // the key was just checked to be absent.
                eventDefinitionsInternal[sessionToMerge.Key] = summaryInformationToMerge.EventDefinitions.ToList();
                eventDefinitions.AddRange(eventDefinitionsInternal[sessionToMerge.Key]);
            }

            if (!conversionsInternal.ContainsKey(sessionToMerge.Key))
            {
                conversionsInternal[sessionToMerge.Key] = summaryInformationToMerge.Conversions.ToList();
                conversions.AddRange(conversionsInternal[sessionToMerge.Key]);
            }

            return this;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only a call with disposing set to true clears anything and sets disposed; a call with
        /// false returns without marking the object disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (!disposing)
            {
                return;
            }
            disposed = true;

            // Clear empties the lists in place, so enumerables obtained earlier from the
            // properties also become empty; Events is not cleared.
            if (sessions != null)
            {
                sessions.Clear();
            }
            if (parameters != null)
            {
                parameters.Clear();
            }
            if (parametersInternal != null)
            {
                parametersInternal.Clear();
            }
            if (applicationGroups != null)
            {
                applicationGroups.Clear();
            }
            if (applicationGroupsInternal != null)
            {
                applicationGroupsInternal.Clear();
            }
            if (eventDefinitions != null)
            {
                eventDefinitions.Clear();
            }
            if (eventDefinitionsInternal != null)
            {
                eventDefinitionsInternal.Clear();
            }
            if (conversions != null)
            {
                conversions.Clear();
            }
            if (conversionsInternal != null)
            {
                conversionsInternal.Clear();
            }
        }
    }
}
