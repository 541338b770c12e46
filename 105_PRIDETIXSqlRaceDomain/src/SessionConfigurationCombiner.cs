/*
 * Merges the configuration of a main session with child sessions added later into one view of
 * application groups, parameters, conversions, and event and error definitions. Each category has
 * an aggregator fed by per-session delegates, plus a cached read-only snapshot guarded by a
 * changed flag. A getter rebuilds its snapshot only when the flag is set or no snapshot exists
 * yet. Configuration events from child sessions set those flags and are re-raised on the main
 * session, so its subscribers see child changes. Child identifiers are rebuilt as the main
 * identifier plus a version suffix. Dispose unhooks handlers and swaps every collection for an
 * empty one; it does not dispose any session.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Parameters;

namespace PRIDETIX.SqlRace.Domain
{
    internal sealed class SessionConfigurationCombiner : IDisposable
    {
        /// <summary>
        /// The session whose internal lists are registered first, on which child configuration and
        /// event-data notifications are re-raised, and whose Associates supply child version
        /// suffixes.
        /// </summary>
        private readonly Session mainSession;
        private bool applicationGroupsChanged;
        /// <summary>
        /// A sorted name list rebuilt in the same step as cachedApplicationGroups. Both share
        /// applicationGroupsChanged, so reading either getter refreshes both.
        /// </summary>
        private List<string> cachedApplicationGroupNames;
        private ReadOnlyCollection<ApplicationGroup> cachedApplicationGroups;
        private ReadOnlyCollection<ConversionBase> cachedConversions;
        private ReadOnlyCollection<ErrorDefinition> cachedErrorDefinitions;
        private ReadOnlyCollection<EventDefinition> cachedEventDefinitions;
        private ReadOnlyCollection<ParameterBase> cachedParameters;
        private AggregateConversionCollection conversions;
        private bool conversionsChanged;
        private bool disposed;
        private ListAggregator<ErrorDefinition> errorDefinitions;
        private bool errorDefinitionsChanged;
        private ListAggregator<EventDefinition> eventDefinitions;
        private bool eventDefinitionsChanged;
        private AggregateGroupCollection groups;
        private AggregateParameterCollectionV2 parameters;
        private bool parametersChanged;

        /// <summary>
        /// Holds children only. allSessions below starts with the main session and appends each
        /// child's Session in the order added; that order sets the lookup priority in GetParameter
        /// and the order of Markers.
        /// </summary>
        private List<IClientSession> clientSessions;

        private List<Session> allSessions;

        public SessionConfigurationCombiner(Session session)
        {
            mainSession = session;
            clientSessions = new List<IClientSession>();
            allSessions = new List<Session> { session };

            groups = new AggregateGroupCollection();
            parameters = new AggregateParameterCollectionV2();
            conversions = new AggregateConversionCollection();
            eventDefinitions = new ListAggregator<EventDefinition>();
            errorDefinitions = new ListAggregator<ErrorDefinition>();

            // Each aggregator receives a delegate rather than a list, so the session property is
            // read whenever the aggregator invokes it, not once here.
            groups.AddList(() => session.ApplicationGroupsInternal);
            parameters.AddList(() => session.ParametersInternal);
            conversions.AddList(() => session.ConversionsInternal);
            errorDefinitions.AddList(() => session.ErrorDefinitionsInternal);
            eventDefinitions.AddList(() => session.EventDefinitionsInternal);
        }

        public ReadOnlyCollection<ApplicationGroup> ApplicationGroups
        {
            get
            {
                // The snapshot is rebuilt when the flag is set or when no snapshot exists. The
                // first read therefore builds it even though the flag starts false. The other
                // cached getters follow the same pattern.
                if ((!applicationGroupsChanged) && (cachedApplicationGroups != null))
                {
                    return cachedApplicationGroups;
                }

                UpdateApplicationGroupCaches();

                return cachedApplicationGroups;
            }
        }

        public IReadOnlyList<string> ApplicationGroupNames
        {
            get
            {
                if ((!applicationGroupsChanged) && (cachedApplicationGroupNames != null))
                {
                    return cachedApplicationGroupNames;
                }

                UpdateApplicationGroupCaches();

                return cachedApplicationGroupNames;
            }
        }

        public ReadOnlyCollection<ConversionBase> Conversions
        {
            get
            {
                if ((!conversionsChanged) && (cachedConversions != null))
                {
                    return cachedConversions;
                }

                cachedConversions = conversions.Conversions.AsReadOnly();
                conversionsChanged = false;

                return cachedConversions;
            }
        }

        public ReadOnlyCollection<ErrorDefinition> ErrorDefinitions
        {
            get
            {
                if ((!errorDefinitionsChanged) && (cachedErrorDefinitions != null))
                {
                    return cachedErrorDefinitions;
                }

                cachedErrorDefinitions = errorDefinitions.AllElements.AsReadOnly();
                errorDefinitionsChanged = false;

                return cachedErrorDefinitions;
            }
        }

        public ReadOnlyCollection<EventDefinition> EventDefinitions
        {
            get
            {
                if ((!eventDefinitionsChanged) && (cachedEventDefinitions != null))
                {
                    return cachedEventDefinitions;
                }

                cachedEventDefinitions = eventDefinitions.AllElements.AsReadOnly();
                eventDefinitionsChanged = false;

                return cachedEventDefinitions;
            }
        }

        /// <summary>
        /// Not cached: every read walks all sessions, main session first, and copies their markers
        /// into a new immutable list.
        /// </summary>
        public System.Collections.Immutable.IImmutableList<Marker> Markers =>
            allSessions.SelectMany(s => s.Markers).ToImmutableList();

        public ReadOnlyCollection<ParameterBase> Parameters
        {
            get
            {
                if ((!parametersChanged) && (cachedParameters != null))
                {
                    return cachedParameters;
                }

                // Only parameters with ShowInBrowser set are kept. GetParameter instead searches
                // each session's RDA-filtered dictionary, so it can return a parameter that is
                // absent from this list.
                cachedParameters = FilterHiddenParameters(parameters.Parameters);
                parametersChanged = false;

                return cachedParameters;
            }
        }

        /// <summary>
        /// AsReadOnly wraps the current list without copying, so a wrapper taken earlier also shows
        /// children added later, until Dispose swaps in a new list.
        /// </summary>
        public ReadOnlyCollection<IClientSession> ClientSessions => clientSessions.AsReadOnly();

        public ReadOnlyCollection<Session> AllSessions => allSessions.AsReadOnly();

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Order matters. The child's lists are registered with every aggregator and its events are
        /// subscribed. Then all five caches are marked stale while the matching events are raised
        /// on the main session. Last, the child is renamed to match the main session without an
        /// identifier-change event.
        /// </summary>
        public void AddChildSession(IClientSession clientSession)
        {
            clientSessions.Add(clientSession);
            allSessions.Add(clientSession.Session);

            // Unlike the constructor, children contribute their public ApplicationGroups,
            // Conversions and definition collections; only parameters come from
            // ParametersInternal.
            groups.AddList(() => clientSession.Session.ApplicationGroups);
            parameters.AddList(() => clientSession.Session.ParametersInternal);
            conversions.AddList(() => clientSession.Session.Conversions);
            errorDefinitions.AddList(() => clientSession.Session.ErrorDefinitions);
            eventDefinitions.AddList(() => clientSession.Session.EventDefinitions);

            HookupChildSessionEvents(clientSession.Session);

            ChildSessionConfigurationAdded(SessionEventType.ApplicationGroupsAdded, out applicationGroupsChanged);
            ChildSessionConfigurationAdded(SessionEventType.ParametersAdded, out parametersChanged);
            ChildSessionConfigurationAdded(SessionEventType.ConversionsAdded, out conversionsChanged);
            ChildSessionConfigurationAdded(SessionEventType.ErrorDefinitionAdded, out errorDefinitionsChanged);
            ChildSessionConfigurationAdded(SessionEventType.EventDefinitionsAdded, out eventDefinitionsChanged);

            UpdateIdentifier(mainSession.Identifier, raiseEvent: false);
        }

        /// <summary>
        /// Passes the raw identifier to each session, whereas GetSessionForParameter parses it
        /// first. Returns true as soon as any session matches.
        /// </summary>
        public bool ContainsParameter(string parameterIdentifier)
        {
            return AllSessions.Any(session => session.ContainsParameterInSession(parameterIdentifier));
        }

        public ParameterBase GetParameter(string parameterIdentifier)
        {
            // Sessions are searched in AllSessions order, so when the main session and a child
            // both hold the identifier, the main session's parameter wins. Returns null when no
            // session has it.
            foreach (var session in AllSessions)
            {
                if (session.ParametersFilteredByRda.TryGetValue(parameterIdentifier, out var param))
                {
                    return param;
                }
            }

            return null;
        }

        /// <summary>
        /// The branches are exclusive, so errorsChanged counts only when neither of the other flags
        /// is set. Example: paramsChanged false, eventsChanged true, errorsChanged true marks
        /// groups, event definitions and conversions but not error definitions. paramsChanged alone
        /// does mark error definitions. This method only sets flags and raises no event.
        /// </summary>
        public void UpdateOutputs(bool paramsChanged, bool eventsChanged, bool errorsChanged)
        {
            if (paramsChanged && eventsChanged)
            {
                applicationGroupsChanged = true;
                parametersChanged = true;
                eventDefinitionsChanged = true;
                conversionsChanged = true;
                errorDefinitionsChanged = true;
            }
            else if (paramsChanged)
            {
                applicationGroupsChanged = true;
                parametersChanged = true;
                conversionsChanged = true;
                errorDefinitionsChanged = true;
            }
            else if (eventsChanged)
            {
                applicationGroupsChanged = true;
                eventDefinitionsChanged = true;
                conversionsChanged = true;
            }
            else if (errorsChanged)
            {
                errorDefinitionsChanged = true;
            }
        }

        public Session GetSessionForParameter(string parameterIdentifier)
        {
            // An unparseable identifier yields null. Otherwise the match uses the parsed
            // ParameterIdentifier rather than the raw string, and the first matching session in
            // AllSessions order is returned.
            ParsedParameterIdentifier pid = ParameterIdentifierParser.Parse(parameterIdentifier);
            if (pid == null)
            {
                return null;
            }

            return AllSessions.FirstOrDefault(session => session.ContainsParameterInSession(pid.ParameterIdentifier));
        }

        // update child sessions identifier where suffix must match the suffix of this session
        internal void UpdateIdentifier(string mainSessionIdentifier, bool raiseEvent)
        {
            // Only children flagged UpdateIdentifierFromParentNeeded are renamed. Example: main
            // identifier "Run1" and suffix "LOG.002" give "Run1.LOG.002". A child that already has
            // that name is skipped, so nothing is written or raised. raiseEvent chooses between
            // the event-raising update and the silent one.
            foreach (var session in clientSessions)
            {
                if (session.Session.UpdateIdentifierFromParentNeeded)
                {
                    var suffix = GetAssociatedSessionVersion(session);
                    var newChildIdentifier = $"{mainSessionIdentifier}.{suffix}";

                    if (newChildIdentifier != session.Session.Identifier)
                    {
                        if (raiseEvent)
                        {
                            session.Session.UpdateIdentifierInternal(newChildIdentifier);
                        }
                        else
                        {
                            session.Session.UpdateIdentifierWithoutRaisingEvent(newChildIdentifier);
                        }
                    }
                }
            }
        }

        internal void UpdateOriginalIdentifier(string newMainSessionOriginalIdentifier)
        {
            // The suffix is computed from the child's current OriginalIdentifier before that
            // property is overwritten below, so the old value decides it. Unlike UpdateIdentifier,
            // the new value is assigned even when it is unchanged, and no event is raised.
            foreach (var session in clientSessions)
            {
                if (session.Session.UpdateIdentifierFromParentNeeded)
                {
                    var newOriginalIdentifier = newMainSessionOriginalIdentifier;
                    var suffix = GetAssociatedSessionVersion(session);
                    if (!string.IsNullOrEmpty(suffix))
                    {
                        newOriginalIdentifier = $"{newMainSessionOriginalIdentifier}.{suffix}";
                    }

                    session.Session.OriginalIdentifier = newOriginalIdentifier;
                }
            }
        }

        private string GetAssociatedSessionVersion(IClientSession clientSession)
        {
            // Prefers the version that the main session's associates record for the child's key,
            // and falls back to parsing the child's OriginalIdentifier.
            var getContainingSessionVersion = mainSession.Associates.GetAssociatedSessionVersion(clientSession.Session.Key);
            if (string.IsNullOrEmpty(getContainingSessionVersion))
            {
                // If the IAssociateCollection does not return Associated Session version
                // use the version from the identifier loaded from the database for the session.
                var splitSessionIdentifier = clientSession.Session.OriginalIdentifier.Split('.');

                // Takes the last two dot-separated parts: "Run1.LOG.002" splits into three parts
                // and yields "LOG.002". With no dot, Split returns a single part and the suffix
                // becomes SessionType plus ".001", for example "LOG.001". A null
                // OriginalIdentifier throws at Split.
                getContainingSessionVersion = splitSessionIdentifier.Length >= 2
                    ? $"{splitSessionIdentifier[splitSessionIdentifier.Length - 2]}.{splitSessionIdentifier[splitSessionIdentifier.Length - 1]}"
                    : $"{clientSession.Session.SessionType}.001";
                if (string.IsNullOrEmpty(getContainingSessionVersion))
                {
                    Common.Log.Trace($"Unable to find the extension for associated session, SessionKey: {clientSession.Session.Key}");
                }
            }

            return getContainingSessionVersion;
        }

        /// <summary>
        /// A field passed as an out argument is written directly, so the cache flag is already true
        /// when the main session raises its event. Any handler that reads the combined collections
        /// then gets a rebuilt snapshot.
        /// </summary>
        private void ChildSessionConfigurationAdded(SessionEventType eventType, out bool itemsChanged)
        {
            itemsChanged = true;
            mainSession.RaiseConfigurationEvent(eventType);
        }

        /// <summary>
        /// Runs only once, because the disposed flag makes later calls return at once. The
        /// aggregators and caches are replaced with new empty instances rather than cleared in
        /// place.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed || !disposing)
            {
                return;
            }

            disposed = true;

            if (allSessions != null)
            {
                // The loop also covers the main session, whose handlers were never attached;
                // removing a handler that is not attached does nothing.
                foreach (var session in allSessions)
                {
                    // main session is disposed separately outside of this class
                    UnhookSessionEvents(session);
                }

                allSessions = new List<Session>();
            }

            clientSessions = new List<IClientSession>(); // client session get disposed outside of this class

            if (groups != null)
            {
                groups = new AggregateGroupCollection();
            }

            if (parameters != null)
            {
                parameters = new AggregateParameterCollectionV2();
            }

            if (conversions != null)
            {
                conversions = new AggregateConversionCollection();
            }

            if (eventDefinitions != null)
            {
                eventDefinitions = new ListAggregator<EventDefinition>();
            }

            if (errorDefinitions != null)
            {
                errorDefinitions = new ListAggregator<ErrorDefinition>();
            }

            // A cache is reset only if it was built. One still null stays null, and a later read
            // rebuilds it from the now-empty aggregators.
            if (cachedParameters != null)
            {
                cachedParameters = new ReadOnlyCollection<ParameterBase>(new ParameterBase[0]);
            }

            if (cachedConversions != null)
            {
                cachedConversions = new ReadOnlyCollection<ConversionBase>(new ConversionBase[0]);
            }

            if (cachedErrorDefinitions != null)
            {
                cachedErrorDefinitions = new ReadOnlyCollection<ErrorDefinition>(new ErrorDefinition[0]);
            }

            if (cachedEventDefinitions != null)
            {
                cachedEventDefinitions = new ReadOnlyCollection<EventDefinition>(new EventDefinition[0]);
            }

            if (cachedApplicationGroups != null)
            {
                cachedApplicationGroups = new ReadOnlyCollection<ApplicationGroup>(new ApplicationGroup[0]);
            }

            if (cachedApplicationGroupNames != null)
            {
                cachedApplicationGroupNames = new List<string>();
            }
        }

        private static ReadOnlyCollection<ParameterBase> FilterHiddenParameters(IEnumerable<ParameterBase> parameterSource)
        {
            // ToList materialises the filtered sequence, so the cached snapshot does not re-run
            // the filter or follow later changes in the aggregator.
            return parameterSource.Where(a => a.ShowInBrowser).ToList().AsReadOnly();
        }

        private void UpdateApplicationGroupCaches()
        {
            cachedApplicationGroups = groups.ApplicationGroups.AsReadOnly();
            cachedApplicationGroupNames = cachedApplicationGroups.Select(x => x.Name).ToList();
            cachedApplicationGroupNames.Sort();
            applicationGroupsChanged = false;
        }

        /// <summary>
        /// Seven configuration events route to the changed flag for their category. EventDataAdded
        /// is forwarded unchanged to the main session, and nothing is cached for it.
        /// </summary>
        private void HookupChildSessionEvents(Session session)
        {
            session.ApplicationGroupsAdded += OnSessionApplicationGroupsAdded;
            session.ParametersAdded += OnSessionParametersAdded;
            session.RdaParametersChanged += OnSessionRdaParametersChanged;
            session.RdaEventDefinitionsChanged += OnSessionRdaEventDefinitionsChanged;
            session.ConversionsAdded += SessionOnConversionsAdded;
            session.EventDefinitionsAdded += OnSessionEventDefinitionsAdded;
            session.ErrorDefinitionsAdded += OnSessionErrorDefinitionsAdded;
            session.EventDataAdded += OnSessionEventDataAdded;
        }

        private void OnSessionApplicationGroupsAdded(object sender, SessionEventArgs args)
        {
            ChildSessionConfigurationAdded(args.EventType, out applicationGroupsChanged);
        }

        private void OnSessionErrorDefinitionsAdded(object sender, SessionEventArgs args)
        {
            ChildSessionConfigurationAdded(args.EventType, out errorDefinitionsChanged);
        }

        private void OnSessionEventDataAdded(object sender, ItemEventArgs args)
        {
            mainSession.RaiseEventDataAddedEvent(args);
        }

        private void OnSessionEventDefinitionsAdded(object sender, SessionEventArgs args)
        {
            ChildSessionConfigurationAdded(args.EventType, out eventDefinitionsChanged);
        }

        private void OnSessionParametersAdded(object sender, SessionEventArgs args)
        {
            ChildSessionConfigurationAdded(args.EventType, out parametersChanged);
        }

        /// <summary>
        /// An RDA change to event definitions also marks error definitions stale without raising an
        /// error-definition event. The parameter RDA handler below does the same.
        /// </summary>
        private void OnSessionRdaEventDefinitionsChanged(object sender, SessionEventArgs args)
        {
            ChildSessionConfigurationAdded(args.EventType, out eventDefinitionsChanged);
            errorDefinitionsChanged = true;
        }

        private void OnSessionRdaParametersChanged(object sender, SessionEventArgs args)
        {
            ChildSessionConfigurationAdded(args.EventType, out parametersChanged);
            errorDefinitionsChanged = true;
        }

        private void SessionOnConversionsAdded(object sender, SessionEventArgs args)
        {
            ChildSessionConfigurationAdded(args.EventType, out conversionsChanged);
        }

        private void UnhookSessionEvents(SessionBase session)
        {
            session.ApplicationGroupsAdded -= OnSessionApplicationGroupsAdded;
            session.ParametersAdded -= OnSessionParametersAdded;
            session.RdaParametersChanged -= OnSessionRdaParametersChanged;
            session.RdaEventDefinitionsChanged -= OnSessionRdaEventDefinitionsChanged;
            session.ConversionsAdded -= SessionOnConversionsAdded;
            session.EventDefinitionsAdded -= OnSessionEventDefinitionsAdded;
            session.ErrorDefinitionsAdded -= OnSessionErrorDefinitionsAdded;
            session.EventDataAdded -= OnSessionEventDataAdded;
        }
    }
}
