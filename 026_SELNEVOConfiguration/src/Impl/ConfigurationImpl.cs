/*
 * Holds a configuration's applications and the parameters, parameter groups, channels,
 * conversions, error definitions and event definitions drawn from them, and answers lookups by
 * key. The constructor either copies each collection it is given at once, or sets up a Lazy
 * factory that gathers that collection from the applications on first read. Every lookup index is
 * a further Lazy built on top of those collection getters. So the first Find or Get call for a
 * kind of key builds the collection first and then the index, and later calls reuse both. Nothing
 * is rebuilt after construction, so the object reads as a fixed snapshot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace SELNEVO.Configuration.Impl
{
    /// <summary>
    /// Each collection and index is built at most once, and every public method reads from these
    /// cached values.
    /// </summary>
    sealed internal class ConfigurationImpl : Configuration
    {
        /// <summary>
        /// Copied list of the applications, fixed at construction. Every derived collection factory
        /// starts from it through GetApplications.
        /// </summary>
        private readonly IReadOnlyCollection<Application> applications;

        /// <summary>
        /// Each of these six holds either a copy of the sequence passed to the constructor or a
        /// factory that gathers the collection from the applications.
        /// </summary>
        private readonly Lazy<IReadOnlyCollection<Parameter>> lazyParameters;
        private readonly Lazy<IReadOnlyCollection<IParameterTreeGroup>> lazyParameterGroups;
        private readonly Lazy<IReadOnlyCollection<Channel>> lazyChannels;
        private readonly Lazy<IReadOnlyCollection<Conversion>> lazyConversions;
        private readonly Lazy<IReadOnlyCollection<ErrorDefinition>> lazyErrorDefinitions;
        private readonly Lazy<IReadOnlyCollection<EventDefinition>> lazyEventDefinitions;

        // The following collections implement the Find* methods in the Configuration class.
        private readonly Lazy<IDictionary<string, Parameter>> lazyParametersByIdentifier;
        /// <summary>
        /// Grouped rather than unique, because several parameters can share one identifier without
        /// app.
        /// </summary>
        private readonly Lazy<IDictionary<string, ReadOnlyCollection<Parameter>>> lazyParametersByIdentifierWithoutApp;
        private readonly Lazy<IDictionary<string, ReadOnlyCollection<Parameter>>> lazyParametersByName;
        /// <summary>
        /// Unlike the event indexes, this one is built with ToDictionary directly, so duplicate ids
        /// are not tolerated.
        /// </summary>
        private readonly Lazy<IDictionary<uint, Channel>> lazyChannelsById;
        private readonly Lazy<IDictionary<string, Conversion>> lazyConversionsByName;
        private readonly Lazy<IReadOnlyCollection<RationalConversion>> lazyRationalConversions;
        private readonly Lazy<IReadOnlyCollection<TableConversion>> lazyTableConversions;
        private readonly Lazy<IReadOnlyCollection<TextConversion>> lazyTextConversions;
        private readonly Lazy<IReadOnlyCollection<FormulaConversion>> lazyFormulaConversions;
        private readonly Lazy<IDictionary<string, ReadOnlyCollection<ErrorDefinition>>> lazyErrorDefinitionsByParameterIdentifier;
        private readonly Lazy<IDictionary<string, ReadOnlyCollection<ErrorDefinition>>> lazyErrorDefinitionsByGroup;
        private readonly Lazy<IDictionary<string, ReadOnlyCollection<ErrorDefinition>>> lazyErrorDefinitionsByName;
        /// <summary>
        /// These three event indexes keep only the first definition for each key, so repeated keys
        /// are tolerated instead of throwing.
        /// </summary>
        private readonly Lazy<IDictionary<int, EventDefinition>> lazyEventDefinitionsById;
        private readonly Lazy<IDictionary<string, EventDefinition>> lazyEventDefinitionsByIdCode;
        private readonly Lazy<IDictionary<string, EventDefinition>> lazyEventDefinitionsByQualifiedId;

        /// <summary>
        /// Only applications is required. A null for any other argument means derive it from the
        /// applications. An empty sequence is not null, so it is used as given and nothing is
        /// derived.
        /// </summary>
        internal ConfigurationImpl(IEnumerable<Application> applications,
            IEnumerable<ParameterGroup> parameterGroups = null,
            IEnumerable<Parameter> parameters = null,
            IEnumerable<Channel> channels = null,
            IEnumerable<Conversion> conversions = null,
            IEnumerable<ErrorDefinition> errorDefinitions =null,
            IEnumerable<EventDefinition> eventDefinitions =null)
        {
            if (applications == null) { throw new ArgumentNullException(nameof(applications)); }

            // ToList copies the sequence, so later changes to the caller's collection do not reach
            // this object.
            this.applications = applications.ToList().AsReadOnly();

            if (parameterGroups != null)
            {
                // LazyThreadSafetyMode.None is enough here because the value is forced on the next
                // line, on the constructing thread, before the object can be shared.
                this.lazyParameterGroups = new Lazy<IReadOnlyCollection<IParameterTreeGroup>>(() => 
                    parameterGroups.ToList().AsReadOnly(), LazyThreadSafetyMode.None);
                // Forcing the value enumerates the supplied sequence now. Any error it raises
                // surfaces in the constructor rather than on the first read, and a deferred query
                // is captured as it stands at this moment.
                var _ = this.lazyParameterGroups.Value;
            }
            else
            {
                // Derived only when no groups are supplied. The default thread-safety mode locks,
                // so the first reads from several threads at once are coordinated.
                this.lazyParameterGroups = new Lazy<IReadOnlyCollection<IParameterTreeGroup>>(() => 
                    this.GetApplications().TraverseParameterGroups().ToList().AsReadOnly());
            }

            if (parameters != null)
            {
                // Same pattern as the groups: a supplied sequence is copied and forced at once,
                // and it is not deduplicated.
                this.lazyParameters = new Lazy<IReadOnlyCollection<Parameter>>(() => parameters.ToList().AsReadOnly(), 
                    LazyThreadSafetyMode.None);
                var _ = this.lazyParameters.Value;
            }
            else
            {
                // Parameters found in several applications are collapsed with
                // EqualityComparers.Parameter. Distinct keeps the first occurrence in application
                // order.
                this.lazyParameters = new Lazy<IReadOnlyCollection<Parameter>>(() => this.GetApplications()
                    .SelectMany(a => a.GetParameters()).Distinct(EqualityComparers.Parameter).ToList().AsReadOnly());
            }

            if (channels != null) 
            {
                this.lazyChannels = new Lazy<IReadOnlyCollection<Channel>>(() => 
                    channels.ToList().AsReadOnly(), LazyThreadSafetyMode.None);
                var _ = this.lazyChannels.Value;
            }
            else 
            {
                // Uses the default thread-safety mode, like the parameter and group factories.
                // Channels are deduplicated with EqualityComparers.Channel before the id index at
                // 133 is built.
                this.lazyChannels = new Lazy<IReadOnlyCollection<Channel>>(() => 
                    this.GetApplications().SelectMany(a => a.GetChannels()).Distinct(EqualityComparers.Channel).ToList().AsReadOnly());
            }

            if (conversions != null)
            {
                this.lazyConversions = new Lazy<IReadOnlyCollection<Conversion>>(() => 
                    conversions.ToList().AsReadOnly(), LazyThreadSafetyMode.None);
                var _ = this.lazyConversions.Value;
            }
            else 
            {
                // Conversions gathered from the applications are deduplicated with default
                // equality. Two different conversions with one name still make the index at 134
                // throw on first use.
                this.lazyConversions = new Lazy<IReadOnlyCollection<Conversion>>(() =>
                    this.GetApplications().SelectMany(a => a.GetConversions()).Distinct().ToList().AsReadOnly());
            }

            if (errorDefinitions != null)
            {
                this.lazyErrorDefinitions = new Lazy<IReadOnlyCollection<ErrorDefinition>>(() =>
                    errorDefinitions.ToList().AsReadOnly(), LazyThreadSafetyMode.None);
                var _ = this.lazyErrorDefinitions.Value;
            }
            else 
            {
                // Error definitions gathered from the applications are not deduplicated, so one
                // definition listed by two applications lands twice in the name and group indexes.
                this.lazyErrorDefinitions = new Lazy<IReadOnlyCollection<ErrorDefinition>>(() =>
                    this.GetApplications().SelectMany(a => a.GetErrorDefinitions()).ToList().AsReadOnly());
            }

            if (eventDefinitions != null)
            {
                this.lazyEventDefinitions = new Lazy<IReadOnlyCollection<EventDefinition>>(() =>
                    eventDefinitions.ToList().AsReadOnly(), LazyThreadSafetyMode.None);
                var _ = this.lazyEventDefinitions.Value;
            }
            else 
            {
                // Event definitions are not deduplicated either. The event indexes below keep only
                // the first per key.
                this.lazyEventDefinitions = new Lazy<IReadOnlyCollection<EventDefinition>>(() => 
                    this.GetApplications().SelectMany(a => a.GetEventDefinitions()).ToList().AsReadOnly());
            }

            // ToDictionary throws on a duplicate or null Identifier. In the default Lazy mode that
            // exception is cached, so every later call that needs this index rethrows it.
            this.lazyParametersByIdentifier = new Lazy<IDictionary<string, Parameter>>(() => 
                this.GetParameters().ToDictionary(p => p.Identifier));
            // GroupBy lets many parameters share a key, but a null key still makes ToDictionary
            // throw.
            this.lazyParametersByIdentifierWithoutApp = new Lazy<IDictionary<string, ReadOnlyCollection<Parameter>>>(() => 
                this.GetParameters().GroupBy(p => p.IdentifierWithoutApp).ToDictionary(g => g.Key, g => g.ToList().AsReadOnly()));
            this.lazyParametersByName = new Lazy<IDictionary<string, ReadOnlyCollection<Parameter>>>(() => 
                this.GetParameters().GroupBy(p => p.Name).ToDictionary(g => g.Key, g => g.ToList().AsReadOnly()));
            // Two distinct channels with the same Id make ToDictionary throw on first use.
            this.lazyChannelsById = new Lazy<IDictionary<uint, Channel>>(() => this.GetChannels().ToDictionary(c => c.Id));
            this.lazyConversionsByName = 
                new Lazy<IDictionary<string, Conversion>>(() => this.GetConversions().ToDictionary(c => c.Name));
            // OfType filters by runtime type, so subclasses are included. A conversion of none of
            // these four types appears only in GetConversions.
            this.lazyRationalConversions = 
                new Lazy<IReadOnlyCollection<RationalConversion>>(() => this.GetConversions().OfType<RationalConversion>().ToList().AsReadOnly());
            this.lazyTableConversions = 
                new Lazy<IReadOnlyCollection<TableConversion>>(() => this.GetConversions().OfType<TableConversion>().ToList().AsReadOnly());
            this.lazyTextConversions = 
                new Lazy<IReadOnlyCollection<TextConversion>>(() => this.GetConversions().OfType<TextConversion>().ToList().AsReadOnly());
            this.lazyFormulaConversions = 
                new Lazy<IReadOnlyCollection<FormulaConversion>>(() => this.GetConversions().OfType<FormulaConversion>().ToList().AsReadOnly());
            // Each definition is listed once under every identifier it carries. For example, a
            // definition with current "A" and logged "B" appears under both "A" and "B". If both
            // identifiers are "A", it appears twice under "A".
            this.lazyErrorDefinitionsByParameterIdentifier = new Lazy<IDictionary<string, ReadOnlyCollection<ErrorDefinition>>>(() =>
                this.GetErrorDefinitions()
                    .SelectMany(e => ErrorDefinitionParameterIdentifiers(e).Select(p => new { ParameterIdentifier = p, ErrorDefinition = e}))
                    .GroupBy(t => t.ParameterIdentifier, t => t.ErrorDefinition)
                    .ToDictionary(g => g.Key, g => g.ToList().AsReadOnly()));
            // A null Group or Name forms its own group, which ToDictionary then rejects with an
            // exception.
            this.lazyErrorDefinitionsByGroup = new Lazy<IDictionary<string, ReadOnlyCollection<ErrorDefinition>>>(() =>
                this.GetErrorDefinitions().GroupBy(e => e.Group).ToDictionary(g => g.Key, g => g.ToList().AsReadOnly()));
            this.lazyErrorDefinitionsByName = new Lazy<IDictionary<string, ReadOnlyCollection<ErrorDefinition>>>(() =>
                this.GetErrorDefinitions().GroupBy(e => e.Name).ToDictionary(g => g.Key, g => g.ToList().AsReadOnly()));
            // Grouping and then taking First keeps the earliest definition per Id in
            // GetEventDefinitions order, where ToDictionary alone would throw on a repeat.
            this.lazyEventDefinitionsById = new Lazy<IDictionary<int, EventDefinition>>(() =>
                this.GetEventDefinitions().GroupBy(e => e.Id).ToDictionary(g => g.Key, g => g.First()));
            this.lazyEventDefinitionsByIdCode = new Lazy<IDictionary<string, EventDefinition>>(() =>
                this.GetEventDefinitions().GroupBy(e => e.IdCode).ToDictionary(g => g.Key, g => g.First()));
            // The key comes from QualifiedId, the same function the lookup methods use, so stored
            // and requested keys are formatted identically.
            this.lazyEventDefinitionsByQualifiedId = new Lazy<IDictionary<string, EventDefinition>>(() =>
                this.GetEventDefinitions().GroupBy(e => QualifiedId(e.ApplicationName, e.Id)).ToDictionary(g => g.Key, g => g.First()));
        }

        /// <summary>
        /// Yields the current identifier before the logged one and skips either when it is null. A
        /// definition with neither yields nothing and is left out of the parameter-identifier
        /// index.
        /// </summary>
        private static IEnumerable<string> ErrorDefinitionParameterIdentifiers(ErrorDefinition errorDefinition)
        {
            var currentId = errorDefinition.CurrentErrorIdentifier;
            var loggedId = errorDefinition.LoggedErrorIdentifier;
            if (currentId != null) { yield return currentId; }
            if (loggedId != null) { yield return loggedId; }
        }

        private static string QualifiedId(string applicationName, int id)
        {
            // The id is written as uppercase hex, padded to at least four digits, then a colon and
            // the application name. For example, id 26 with "Engine" gives "001A:Engine", and id
            // 70000 gives "11170:Engine".
            return $"{id:X4}:{applicationName}";
        }
        #region API implementation

        /// <summary>
        /// Returned directly, with no lazy step, since the list was built in the constructor.
        /// </summary>
        public override IReadOnlyCollection<Application> GetApplications()
        {
            return this.applications;
        }

        public override IReadOnlyCollection<Conversion> GetConversions()
        {
            return this.lazyConversions.Value;
        }

        public override IReadOnlyCollection<IParameterTreeGroup> GetParameterGroups()
        {
            return this.lazyParameterGroups.Value;
        }

        public override IReadOnlyCollection<Parameter> GetParameters()
        {
            return this.lazyParameters.Value;
        }

        public override IReadOnlyCollection<Channel> GetChannels()
        {
            return this.lazyChannels.Value;
        }

        public override IReadOnlyCollection<ErrorDefinition> GetErrorDefinitions()
        {
            return this.lazyErrorDefinitions.Value;
        }

        public override IReadOnlyCollection<EventDefinition> GetEventDefinitions()
        {
            return this.lazyEventDefinitions.Value;
        }
        
        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public override Channel FindChannelById(UInt32 id)
        {
            Channel value;
            return this.lazyChannelsById.Value.TryGetValue(id, out value) ? value : null;
        }

        /// <summary>
        /// The result is keyed by id. Repeated ids collapse into one entry, unknown ids are
        /// omitted, and each call returns a new dictionary.
        /// </summary>
        public override IReadOnlyDictionary<UInt32, Channel> FindChannelsByIds(IEnumerable<UInt32> ids)
        {
            var dict = this.lazyChannelsById.Value;
            var result = new Dictionary<uint, Channel>();
            foreach (var id in ids)
            {
                Channel channel;
                if (dict.TryGetValue(id, out channel)) { result[id] = channel; }
            }
            return result;
        }

        public override Conversion FindConversionByName(string name)
        {
            return this.lazyConversionsByName.Find(name);
        }
        public override IReadOnlyCollection<Conversion> FindConversionsByNames(IEnumerable<string> names)
        {
            return this.lazyConversionsByName.FindCollection(names);
        }

        public override ErrorDefinition FindErrorDefinitionByName(string name)
        {
            // FirstOrDefault gives null when the returned collection is empty. When several
            // definitions share the name, it takes the first one in that collection.
            return this.FindErrorDefinitionsByName(name).FirstOrDefault();
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByName(string name)
        {
            // Wraps the single name in an array so that single and batch lookups share one path.
            return this.FindErrorDefinitionsByNames(new[] { name });
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByNames(IEnumerable<string> names)
        {
            return this.lazyErrorDefinitionsByName.FindCollection(names);
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByGroup(string group)
        {
            return this.FindErrorDefinitionsByGroups(new[] { group });
        }
        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByGroups(IEnumerable<string> groups)
        {
            return this.lazyErrorDefinitionsByGroup.FindCollection(groups);
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByParameterIdentifier(string parameterIdentifier)
        {
            return this.FindErrorDefinitionsByParameterIdentifiers(new[] { parameterIdentifier });
        }
        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByParameterIdentifiers(IEnumerable<string> parameterIdentifiers)
        {
            // Distinct is needed because one definition can be reached twice: through both its
            // current and logged identifiers, or through two requested identifiers. A new list is
            // built on each call.
            return this.lazyErrorDefinitionsByParameterIdentifier.FindCollection(parameterIdentifiers).Distinct(EqualityComparers.ErrorDefinition).ToList().AsReadOnly();
        }

        public override EventDefinition FindEventDefinitionById(Int32 id)
        {
            EventDefinition value;
            // Returns the first definition with this id, or null if there is none.
            return this.lazyEventDefinitionsById.Value.TryGetValue(id, out value) ? value : null;
        }

        public override EventDefinition FindEventDefinitionByIdCode(String idCode)
        {
            return this.lazyEventDefinitionsByIdCode.Find(idCode);
        }

        public override EventDefinition FindEventDefinitionByQualifiedId(String applicationName, Int32 id)
        {
            // Builds the key in the same format as the index, from the application name and the
            // id.
            return this.lazyEventDefinitionsByQualifiedId.Find(QualifiedId(applicationName, id));
        }

        public override IReadOnlyCollection<EventDefinition> FindEventDefinitionsByIdCodes(IEnumerable<String> idCodes)
        {
            return this.lazyEventDefinitionsByIdCode.FindCollection(idCodes);
        }

        public override IReadOnlyCollection<EventDefinition> FindEventDefinitionsByIds(IEnumerable<Int32> ids)
        {
            // Unlike FindChannelsByIds, this keeps the request order and repeats a definition once
            // for each time its id is repeated. Unknown ids are skipped.
            var dict = this.lazyEventDefinitionsById.Value;
            var result = new List<EventDefinition>();
            foreach (var id in ids)
            {
                EventDefinition eventDefinition;
                if (dict.TryGetValue(id, out eventDefinition)) { result.Add(eventDefinition); }
            }
            return result;
        }

        public override IReadOnlyCollection<EventDefinition> FindEventDefinitionsByQualifiedIds(IEnumerable<Tuple<string, Int32>> qualifiedIds)
        {
            // Each tuple is read as Item1 = application name and Item2 = id, matching the
            // QualifiedId argument order.
            return this.lazyEventDefinitionsByQualifiedId.FindCollection(qualifiedIds.Select(t => QualifiedId(t.Item1, t.Item2)));
        }

        public override Parameter FindParameterByIdentifier(string identifier)
        {
            return this.lazyParametersByIdentifier.Find(identifier);
        }

        public override IReadOnlyCollection<Parameter> FindParametersByIdentifiers(IEnumerable<string> identifiers)
        {
            return this.lazyParametersByIdentifier.FindCollection(identifiers);
        }

        public override IReadOnlyCollection<Parameter> FindParametersByIdentifierWithoutApp(string identifierWithoutApp)
        {
            return this.lazyParametersByIdentifierWithoutApp.Find(identifierWithoutApp);
        }
        public override IReadOnlyCollection<Parameter> FindParametersByIdentifiersWithoutApp(IEnumerable<string> identifiersWithoutApp)
        {
            return this.lazyParametersByIdentifierWithoutApp.FindCollection(identifiersWithoutApp);
        }

        public override IReadOnlyCollection<Parameter> FindParametersByName(string name)
        {
            return this.FindParametersByNames(new[] { name });
        }
        public override IReadOnlyCollection<Parameter> FindParametersByNames(IEnumerable<string> names)
        {
            return this.lazyParametersByName.FindCollection(names);
        }

        public override IReadOnlyCollection<string> GetConversionNames()
        {
            // Copies the index keys on every call, so the caller gets a snapshot with one entry
            // per distinct conversion name. Building the index can throw on duplicate names.
            return this.lazyConversionsByName.Value.Keys.ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<string> GetErrorDefinitionNames()
        {
            // One entry per distinct error definition name, however many definitions share it.
            return this.lazyErrorDefinitionsByName.Value.Keys.ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<string> GetErrorDefinitionGroups()
        {
            return this.lazyErrorDefinitionsByGroup.Value.Keys.ToList().AsReadOnly();
        }

        /// <summary>
        /// Lists every identifier that appears as a current or logged identifier on any error
        /// definition.
        /// </summary>
        public override IReadOnlyCollection<string> GetErrorDefinitionParameterIdentifiers()
        {
            return this.lazyErrorDefinitionsByParameterIdentifier.Value.Keys.ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<string> GetEventDefinitionIdCodes()
        {
            return this.lazyEventDefinitionsByIdCode.Value.Keys.ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<Int32> GetEventDefinitionIds()
        {
            // Each id appears once, even when several event definitions share it.
            return this.lazyEventDefinitionsById.Value.Keys.ToList().AsReadOnly();
        }

        /// <summary>
        /// Each typed conversion list is filtered once and then returned as the same cached
        /// collection on every call.
        /// </summary>
        public override IReadOnlyCollection<FormulaConversion> GetFormulaConversions()
        {
            return this.lazyFormulaConversions.Value;
        }

        public override IReadOnlyCollection<string> GetParameterNames()
        {
            // One entry per distinct parameter name, however many parameters share it.
            return this.lazyParametersByName.Value.Keys.ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<RationalConversion> GetRationalConversions()
        {
            return this.lazyRationalConversions.Value;
        }

        public override IReadOnlyCollection<TableConversion> GetTableConversions()
        {
            return this.lazyTableConversions.Value;
        }

        public override IReadOnlyCollection<TextConversion> GetTextConversions()
        {
            return this.lazyTextConversions.Value;
        }

        public override IReadOnlyCollection<string> GetParameterIdentifiers()
        {
            // Reading these keys builds the unique-identifier index, so it throws if two
            // parameters share an identifier.
            return this.lazyParametersByIdentifier.Value.Keys.ToList().AsReadOnly();
        }

        #endregion
    }
}
