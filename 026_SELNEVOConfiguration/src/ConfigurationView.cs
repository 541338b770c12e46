/*
 * Presents an ordered list of child Configuration objects as one Configuration by combining the
 * children's answers to each query. Whole-collection queries are computed on first use through
 * Lazy fields and then reused. The name, identifier and id lists reuse an already built core
 * collection (parameters, conversions, error or event definitions) when one exists, and otherwise
 * ask every child. Single-key lookups ask the children in order, take the first non-null hit and
 * store it, null included, in a per-key ConcurrentDictionary. Multi-key lookups send every child a
 * materialized key list and deduplicate the results through EqualityComparers without caching.
 * Concat returns a new view with one more child, leaves the old view untouched and carries over
 * core collections the old view has already merged.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;

namespace SELNEVO.Configuration
{
    /// <summary>
    /// A Configuration whose data lives entirely in its children; enumerating it returns those
    /// children in the order they were given or appended.
    /// </summary>
    public class ConfigurationView : Configuration, IEnumerable<Configuration>
    {
        // The child configurations that this view contains.
        private readonly ImmutableList<Configuration> childConfigurations;

        // The merged child configurations
        private readonly Lazy<bool> lazyHasParameters;
        private readonly Lazy<bool> lazyHasConversions;
        private readonly Lazy<bool> lazyHasEventDefinitions;
        private readonly Lazy<bool> lazyHasErrorDefinitions;
        /// <summary>
        /// Both constructors create every Lazy below, and each is filled only on its first read.
        /// The Lazy(Func) constructor uses the thread-safe execution-and-publication mode, so each
        /// merge runs at most once per view even when callers race.
        /// </summary>
        private readonly Lazy<IReadOnlyCollection<Application>> lazyApplications;
        private readonly Lazy<IReadOnlyCollection<IParameterTreeGroup>> lazyParameterGroups;
        private readonly Lazy<IReadOnlyCollection<Parameter>> lazyParameters;
        private readonly Lazy<IReadOnlyCollection<Channel>> lazyChannels;
        private readonly Lazy<IReadOnlyCollection<Conversion>> lazyConversions;
        private readonly Lazy<IReadOnlyCollection<ErrorDefinition>> lazyErrorDefinitions;
        private readonly Lazy<IReadOnlyCollection<EventDefinition>> lazyEventDefinitions;
        /// <summary>
        /// These lists are derived. Their Merge methods project from lazyParameters,
        /// lazyConversions, lazyErrorDefinitions or lazyEventDefinitions when that value already
        /// exists, and otherwise ask the children directly. Which source is used therefore depends
        /// on the order in which callers first read them.
        /// </summary>
        private readonly Lazy<IReadOnlyCollection<string>> lazyParameterIdentifiers;
        private readonly Lazy<IReadOnlyCollection<string>> lazyParameterIdentifiersWithoutApp;
        private readonly Lazy<IReadOnlyCollection<string>> lazyParameterNames;
        private readonly Lazy<IReadOnlyCollection<RationalConversion>> lazyRationalConversions;
        private readonly Lazy<IReadOnlyCollection<TableConversion>> lazyTableConversions;
        private readonly Lazy<IReadOnlyCollection<TextConversion>> lazyTextConversions;
        private readonly Lazy<IReadOnlyCollection<FormulaConversion>> lazyFormulaConversions;
        private readonly Lazy<IReadOnlyCollection<string>> lazyConversionNames;
        private readonly Lazy<IReadOnlyCollection<string>> lazyErrorDefinitionParameterIdentifiers;
        private readonly Lazy<IReadOnlyCollection<string>> lazyErrorDefinitionGroups;
        private readonly Lazy<IReadOnlyCollection<string>> lazyErrorDefinitionNames;
        private readonly Lazy<IReadOnlyCollection<int>> lazyEventDefinitionIds;
        private readonly Lazy<IReadOnlyCollection<string>> lazyEventDefinitionIdCodes;
        /// <summary>
        /// Maps each application name to the distinct event definition ids found under that name
        /// across all children.
        /// </summary>
        private readonly Lazy<IReadOnlyDictionary<string, IReadOnlyCollection<int>>> lazyEventDefinitionQualifiedIds;

        // Our caches for various lookup methods.
        private readonly ConcurrentDictionary<string, Parameter> cachedParametersByIdentifier = new ConcurrentDictionary<string, Parameter>();
        /// <summary>
        /// Values here are deduplicated collections built from every child. A key that matches
        /// nothing is stored with an empty collection, so later calls with that key return it
        /// without asking the children again.
        /// </summary>
        private readonly ConcurrentDictionary<string, IReadOnlyCollection<Parameter>> cachedParametersByIdentifierWithoutApp = new ConcurrentDictionary<string, IReadOnlyCollection<Parameter>>();
        private readonly ConcurrentDictionary<string, IReadOnlyCollection<Parameter>> cachedParametersByName = new ConcurrentDictionary<string, IReadOnlyCollection<Parameter>>();

        /// <summary>
        /// Keyed by raw channel id. A channel no child has is stored as null, and TryGetValue then
        /// succeeds with that null, so the children are not queried again for that id.
        /// </summary>
        private readonly ConcurrentDictionary<uint, Channel> cachedChannelsById = new ConcurrentDictionary<uint, Channel>();

        private readonly ConcurrentDictionary<string, Conversion> cachedConversionsByName = new ConcurrentDictionary<string, Conversion>();

        private readonly ConcurrentDictionary<string, IReadOnlyCollection<ErrorDefinition>> cachedErrorDefinitionsByParameterIdentifier = new ConcurrentDictionary<string, IReadOnlyCollection<ErrorDefinition>>();
        private readonly ConcurrentDictionary<string, IReadOnlyCollection<ErrorDefinition>> cachedErrorDefinitionsByGroup = new ConcurrentDictionary<string, IReadOnlyCollection<ErrorDefinition>>();
        private readonly ConcurrentDictionary<string, IReadOnlyCollection<ErrorDefinition>> cachedErrorDefinitionsByName = new ConcurrentDictionary<string, IReadOnlyCollection<ErrorDefinition>>();

        /// <summary>
        /// Event definitions by id follow the same rule as channels: a miss is stored as null and
        /// is returned from the cache on the next call.
        /// </summary>
        private readonly ConcurrentDictionary<int, EventDefinition> cachedEventDefinitionsById = new ConcurrentDictionary<int, EventDefinition>();
        private readonly ConcurrentDictionary<string, EventDefinition> cachedEventDefinitionsByIdCode = new ConcurrentDictionary<string, EventDefinition>();
        /// <summary>
        /// Keys are the composite text built in FindEventDefinitionByQualifiedId from the id and
        /// the application name.
        /// </summary>
        private readonly ConcurrentDictionary<string, EventDefinition> cachedEventDefinitionsByQualifiedId = new ConcurrentDictionary<string, EventDefinition>();

        // Constructor.
        public ConfigurationView(IEnumerable<Configuration> configurations)
        {
            // A null sequence and a null element both raise ArgumentNullException naming
            // configurations. An empty sequence is accepted and yields a view with no data: its
            // Has properties are false and ChannelIdRange is null.
            if (configurations == null)
                throw new ArgumentNullException(nameof(configurations));
            ImmutableList<Configuration>.Builder childBuilder = ImmutableList.CreateBuilder<Configuration>();
            // The children are copied into an immutable list, so the input sequence is enumerated
            // once here. Changes the caller later makes to its own collection do not reach this
            // view.
            foreach (Configuration config in configurations)
            {
                // No nulls.
                if (config == null)
                    throw new ArgumentNullException(nameof(configurations));
                childBuilder.Add(config);
            }
            this.childConfigurations = childBuilder.ToImmutable();
            // The Has flags ask the children in order and stop at the first true. They never
            // consult the merged collections.
            this.lazyHasParameters = new Lazy<bool>(() => this.childConfigurations.Any(c => c.HasParameters));
            this.lazyHasConversions = new Lazy<bool>(() => this.childConfigurations.Any(c => c.HasConversions));
            this.lazyHasEventDefinitions = new Lazy<bool>(() => this.childConfigurations.Any(c => c.HasEventDefinitions));
            this.lazyHasErrorDefinitions = new Lazy<bool>(() => this.childConfigurations.Any(c => c.HasErrorDefinitions));
            // The Merge methods are passed as factories, not called. Nothing is merged until a
            // getter first reads the matching Value.
            this.lazyApplications = new Lazy<IReadOnlyCollection<Application>>(MergeApplications);
            this.lazyParameterGroups = new Lazy<IReadOnlyCollection<IParameterTreeGroup>>(MergeParameterGroups);
            this.lazyParameters = new Lazy<IReadOnlyCollection<Parameter>>(MergeParameters);
            this.lazyChannels = new Lazy<IReadOnlyCollection<Channel>>(MergeChannels);
            this.lazyConversions = new Lazy<IReadOnlyCollection<Conversion>>(MergeConversions);
            this.lazyErrorDefinitions = new Lazy<IReadOnlyCollection<ErrorDefinition>>(MergeErrorDefinitions);
            this.lazyEventDefinitions = new Lazy<IReadOnlyCollection<EventDefinition>>(MergeEventDefinitions);
            this.lazyParameterIdentifiers = new Lazy<IReadOnlyCollection<string>>(MergeParameterIdentifiers);
            this.lazyParameterIdentifiersWithoutApp = new Lazy<IReadOnlyCollection<string>>(MergeParameterIdentifiersWithoutApp);
            this.lazyParameterNames = new Lazy<IReadOnlyCollection<string>>(MergeParameterNames);
            this.lazyRationalConversions = new Lazy<IReadOnlyCollection<RationalConversion>>(MergeRationalConversions);
            this.lazyTableConversions = new Lazy<IReadOnlyCollection<TableConversion>>(MergeTableConversions);
            this.lazyTextConversions = new Lazy<IReadOnlyCollection<TextConversion>>(MergeTextConversions);
            this.lazyFormulaConversions = new Lazy<IReadOnlyCollection<FormulaConversion>>(MergeFormulaConversions);
            this.lazyConversionNames = new Lazy<IReadOnlyCollection<string>>(MergeConversionNames);
            this.lazyErrorDefinitionParameterIdentifiers = new Lazy<IReadOnlyCollection<string>>(MergeErrorDefinitionParameterIdentifiers);
            this.lazyErrorDefinitionGroups = new Lazy<IReadOnlyCollection<string>>(MergeErrorDefinitionGroups);
            this.lazyErrorDefinitionNames = new Lazy<IReadOnlyCollection<string>>(MergeErrorDefinitionNames);
            this.lazyEventDefinitionIds = new Lazy<IReadOnlyCollection<int>>(MergeEventDefinitionIds);
            this.lazyEventDefinitionIdCodes = new Lazy<IReadOnlyCollection<string>>(MergeEventDefinitionIdCodes);
            this.lazyEventDefinitionQualifiedIds  = new Lazy<IReadOnlyDictionary<string, IReadOnlyCollection<int>>>(MergeEventDefinitionQualifiedIds);
        }

        // Parametric constructor.
        private ConfigurationView(ConfigurationView prev, Configuration config)
        {
            // ImmutableList.Add returns a new list with config at the end, so prev keeps its own
            // children and state and stays usable. This view starts with empty lookup caches of
            // its own, because the field initializers run again.
            this.childConfigurations = prev.childConfigurations.Add(config);
            this.lazyHasParameters = new Lazy<bool>(() => this.childConfigurations.Any(c => c.HasParameters));
            this.lazyHasConversions = new Lazy<bool>(() => this.childConfigurations.Any(c => c.HasConversions));
            this.lazyHasEventDefinitions = new Lazy<bool>(() => this.childConfigurations.Any(c => c.HasEventDefinitions));
            this.lazyHasErrorDefinitions = new Lazy<bool>(() => this.childConfigurations.Any(c => c.HasErrorDefinitions));
            this.lazyApplications = new Lazy<IReadOnlyCollection<Application>>(MergeApplications);
            this.lazyParameterGroups = new Lazy<IReadOnlyCollection<IParameterTreeGroup>>(MergeParameterGroups);
            // For the five core collections, if prev has already built its merged value, the new
            // Lazy extends that value with config's items instead of merging every child again.
            // The IsValueCreated check happens now: if prev builds its value after this point, the
            // new view still does a full merge.
            this.lazyParameters = prev.lazyParameters.IsValueCreated ? new Lazy<IReadOnlyCollection<Parameter>>(() => ConcatParameters(prev.lazyParameters.Value, config)) : new Lazy<IReadOnlyCollection<Parameter>>(MergeParameters);
            this.lazyChannels = prev.lazyChannels.IsValueCreated ? new Lazy<IReadOnlyCollection<Channel>>(() => ConcatChannels(prev.lazyChannels.Value, config)) : new Lazy<IReadOnlyCollection<Channel>>(MergeChannels);
            this.lazyConversions = prev.lazyConversions.IsValueCreated ? new Lazy<IReadOnlyCollection<Conversion>>(() => ConcatConversions(prev.lazyConversions.Value, config)) : new Lazy<IReadOnlyCollection<Conversion>>(MergeConversions);
            this.lazyErrorDefinitions = prev.lazyErrorDefinitions.IsValueCreated ? new Lazy<IReadOnlyCollection<ErrorDefinition>>(() => ConcatErrorDefinitions(prev.lazyErrorDefinitions.Value, config)) : new Lazy<IReadOnlyCollection<ErrorDefinition>>(MergeErrorDefinitions);
            this.lazyEventDefinitions = prev.lazyEventDefinitions.IsValueCreated ? new Lazy<IReadOnlyCollection<EventDefinition>>(() => ConcatEventDefinitions(prev.lazyEventDefinitions.Value, config)) : new Lazy<IReadOnlyCollection<EventDefinition>>(MergeEventDefinitions);
            // The derived lists, parameter groups and applications are not carried over from prev.
            // They are rebuilt from the new child list when first read.
            this.lazyParameterIdentifiers = new Lazy<IReadOnlyCollection<string>>(MergeParameterIdentifiers);
            this.lazyParameterIdentifiersWithoutApp = new Lazy<IReadOnlyCollection<string>>(MergeParameterIdentifiersWithoutApp);
            this.lazyParameterNames = new Lazy<IReadOnlyCollection<string>>(MergeParameterNames);
            this.lazyRationalConversions = new Lazy<IReadOnlyCollection<RationalConversion>>(MergeRationalConversions);
            this.lazyTableConversions = new Lazy<IReadOnlyCollection<TableConversion>>(MergeTableConversions);
            this.lazyTextConversions = new Lazy<IReadOnlyCollection<TextConversion>>(MergeTextConversions);
            this.lazyFormulaConversions = new Lazy<IReadOnlyCollection<FormulaConversion>>(MergeFormulaConversions);
            this.lazyConversionNames = new Lazy<IReadOnlyCollection<string>>(MergeConversionNames);
            this.lazyErrorDefinitionParameterIdentifiers = new Lazy<IReadOnlyCollection<string>>(MergeErrorDefinitionParameterIdentifiers);
            this.lazyErrorDefinitionGroups = new Lazy<IReadOnlyCollection<string>>(MergeErrorDefinitionGroups);
            this.lazyErrorDefinitionNames = new Lazy<IReadOnlyCollection<string>>(MergeErrorDefinitionNames);
            this.lazyEventDefinitionIds = new Lazy<IReadOnlyCollection<int>>(MergeEventDefinitionIds);
            this.lazyEventDefinitionIdCodes = new Lazy<IReadOnlyCollection<string>>(MergeEventDefinitionIdCodes);
            this.lazyEventDefinitionQualifiedIds = new Lazy<IReadOnlyDictionary<string, IReadOnlyCollection<int>>>(MergeEventDefinitionQualifiedIds);
        }

        // Creator.
        public ConfigurationView Concat(Configuration config)
        {
            // Null is rejected before anything is built. The returned view holds this view's
            // children followed by config.
            if (config == null)
                throw new ArgumentNullException(nameof(config));
            return new ConfigurationView(this, config);
        }

        // IEnumerable implementation.
        public IEnumerator<Configuration> GetEnumerator()
        {
            // Yields the children in list order. Duplicates are included, since neither
            // constructor removes repeated children.
            return this.childConfigurations.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator forwards to the generic one, so both walk the same immutable
        /// list.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        // Merging methods.
        private IReadOnlyCollection<Application> MergeApplications()
        {
            // AsParallel runs each child's getter on PLINQ worker threads, so child getters may
            // run concurrently. AsOrdered keeps the flattened items in child order. Distinct with
            // the Application comparer collapses items the comparer treats as equal. The other
            // Merge methods below follow the same pattern with their own comparers.
            return this.childConfigurations.AsParallel().AsOrdered().SelectMany(c => c.GetApplications()).Distinct(EqualityComparers.Application).ToList().AsReadOnly();
        }

        private IReadOnlyCollection<IParameterTreeGroup> MergeParameterGroups()
        {
            return this.childConfigurations.AsParallel().AsOrdered().SelectMany(c => c.GetParameterGroups()).Distinct(EqualityComparers.ParameterTreeGroup).ToList().AsReadOnly();
        }

        /// <summary>
        /// The result is a read-only wrapper over a new List. Later Concat calls may extend it
        /// through ConcatParameters when this value already exists.
        /// </summary>
        private IReadOnlyCollection<Parameter> MergeParameters()
        {
            return this.childConfigurations.AsParallel().AsOrdered().SelectMany(c => c.GetParameters()).Distinct(EqualityComparers.Parameter).ToList().AsReadOnly();
        }

        private IReadOnlyCollection<Channel> MergeChannels()
        {
            return this.childConfigurations.AsParallel().AsOrdered().SelectMany(c => c.GetChannels()).Distinct(EqualityComparers.Channel).ToList().AsReadOnly();
        }

        private IReadOnlyCollection<Conversion> MergeConversions()
        {
            return this.childConfigurations.AsParallel().AsOrdered().SelectMany(c => c.GetConversions()).Distinct(EqualityComparers.Conversion).ToList().AsReadOnly();
        }

        private IReadOnlyCollection<ErrorDefinition> MergeErrorDefinitions()
        {
            return this.childConfigurations.AsParallel().AsOrdered().SelectMany(c => c.GetErrorDefinitions()).Distinct(EqualityComparers.ErrorDefinition).ToList().AsReadOnly();
        }

        private IReadOnlyCollection<EventDefinition> MergeEventDefinitions()
        {
            return this.childConfigurations.AsParallel().AsOrdered().SelectMany(c => c.GetEventDefinitions()).Distinct(EqualityComparers.EventDefinition).ToList().AsReadOnly();
        }

        /// <summary>
        /// Builds a hash set from prev under the Parameter comparer and unions in the new child's
        /// parameters. The set's comparer drops any parameter equal to one already present. The
        /// ImmutableHashSet itself is returned as the IReadOnlyCollection.
        /// </summary>
        private IReadOnlyCollection<Parameter> ConcatParameters(IEnumerable<Parameter> prev, Configuration config)
        {
            return prev.ToImmutableHashSet(EqualityComparers.Parameter).Union(config.GetParameters());
        }

        private IReadOnlyCollection<Channel> ConcatChannels(IEnumerable<Channel> prev, Configuration config)
        {
            // Channels are appended in child order, and a channel defined in both an earlier child
            // and the new child is kept once, as MergeChannels does through
            // EqualityComparers.Channel.
            return prev.Concat(config.GetChannels()).Distinct(EqualityComparers.Channel).ToList().AsReadOnly();
        }

        /// <summary>
        /// Same union scheme as ConcatParameters, under the Conversion comparer; the returned set
        /// is what the derived conversion lists later read from.
        /// </summary>
        private IReadOnlyCollection<Conversion> ConcatConversions(IEnumerable<Conversion> prev, Configuration config)
        {
            return prev.ToImmutableHashSet(EqualityComparers.Conversion).Union(config.GetConversions());
        }

        /// <summary>
        /// Same union scheme, under the ErrorDefinition comparer.
        /// </summary>
        private IReadOnlyCollection<ErrorDefinition> ConcatErrorDefinitions(IEnumerable<ErrorDefinition> prev, Configuration config)
        {
            return prev.ToImmutableHashSet(EqualityComparers.ErrorDefinition).Union(config.GetErrorDefinitions());
        }

        /// <summary>
        /// Same union scheme, under the EventDefinition comparer.
        /// </summary>
        private IReadOnlyCollection<EventDefinition> ConcatEventDefinitions(IEnumerable<EventDefinition> prev, Configuration config)
        {
            return prev.ToImmutableHashSet(EqualityComparers.EventDefinition).Union(config.GetEventDefinitions());
        }

        /// <summary>
        /// If the merged parameters already exist, their identifiers are projected directly and no
        /// child is asked. Otherwise each child lists its own identifiers, and string Distinct
        /// removes repeats across children.
        /// </summary>
        private IReadOnlyCollection<string> MergeParameterIdentifiers()
        {
            if (this.lazyParameters.IsValueCreated)
            {
                return this.lazyParameters.Value.Select(p => p.Identifier).ToList().AsReadOnly();
            }
            else
            {
                return this.childConfigurations.SelectMany(c => c.GetParameterIdentifiers()).Distinct().ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Distinct is applied in both branches, so a value carried by several merged parameters
        /// appears once.
        /// </summary>
        private IReadOnlyCollection<string> MergeParameterIdentifiersWithoutApp()
        {
            if (this.lazyParameters.IsValueCreated)
            {
                return this.lazyParameters.Value.Select(p => p.IdentifierWithoutApp).Distinct().ToList().AsReadOnly();
            }
            else
            {
                return this.childConfigurations.SelectMany(c => c.GetParameterIdentifiersWithoutApp()).Distinct().ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Same two-branch scheme as the identifier lists, keyed on Name; a name shared by several
        /// parameters appears once.
        /// </summary>
        private IReadOnlyCollection<string> MergeParameterNames()
        {
            if (this.lazyParameters.IsValueCreated)
            {
                return this.lazyParameters.Value.Select(p => p.Name).Distinct().ToList().AsReadOnly();
            }
            else
            {
                return this.childConfigurations.SelectMany(c => c.GetParameterNames()).Distinct().ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// When the merged conversions exist, OfType filters them by runtime type, so subclasses of
        /// RationalConversion are included and no child is queried. Otherwise each child's rational
        /// conversions are gathered and deduplicated with the RationalConversion comparer.
        /// </summary>
        private IReadOnlyCollection<RationalConversion> MergeRationalConversions()
        {
            if (this.lazyConversions.IsValueCreated)
            {
                return this.lazyConversions.Value.OfType<RationalConversion>().ToList().AsReadOnly();
            }
            else
            {
                return this.childConfigurations.SelectMany(c => c.GetRationalConversions()).Distinct(EqualityComparers.RationalConversion).ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Same scheme as MergeRationalConversions, filtering to TableConversion or using its
        /// comparer.
        /// </summary>
        private IReadOnlyCollection<TableConversion> MergeTableConversions()
        {
            if (this.lazyConversions.IsValueCreated)
            {
                return this.lazyConversions.Value.OfType<TableConversion>().ToList().AsReadOnly();
            }
            else
            {
                return this.childConfigurations.SelectMany(c => c.GetTableConversions()).Distinct(EqualityComparers.TableConversion).ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Same scheme as MergeRationalConversions, for TextConversion.
        /// </summary>
        private IReadOnlyCollection<TextConversion> MergeTextConversions()
        {
            if (this.lazyConversions.IsValueCreated)
            {
                return this.lazyConversions.Value.OfType<TextConversion>().ToList().AsReadOnly();
            }
            else
            {
                return this.childConfigurations.SelectMany(c => c.GetTextConversions()).Distinct(EqualityComparers.TextConversion).ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Same scheme as MergeRationalConversions, for FormulaConversion.
        /// </summary>
        private IReadOnlyCollection<FormulaConversion> MergeFormulaConversions()
        {
            if (this.lazyConversions.IsValueCreated)
            {
                return this.lazyConversions.Value.OfType<FormulaConversion>().ToList().AsReadOnly();
            }
            else
            {
                return this.childConfigurations.SelectMany(c => c.GetFormulaConversions()).Distinct(EqualityComparers.FormulaConversion).ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Names from the merged conversion list are taken as they are. The fallback branch removes
        /// repeated names with default string equality, which is case-sensitive.
        /// </summary>
        private IReadOnlyCollection<string> MergeConversionNames()
        {
            if (this.lazyConversions.IsValueCreated)
            {
                return this.lazyConversions.Value.Select(c => c.Name).ToList().AsReadOnly();
            }
            else
            {
                return this.childConfigurations.SelectMany(c => c.GetConversionNames()).Distinct().ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Each error definition can name two parameter identifiers, and both are collected with
        /// nulls skipped before deduplication. Example: definitions (current A, logged B) and
        /// (current A, logged null) give A from the current pass and B from the logged pass, so the
        /// result is A, B.
        /// </summary>
        private IReadOnlyCollection<string> MergeErrorDefinitionParameterIdentifiers()
        {
            if (this.lazyErrorDefinitions.IsValueCreated)
            {
                return this.lazyErrorDefinitions.Value.Select(e => e.CurrentErrorIdentifier).Where(i => i != null).Concat(
                    this.lazyErrorDefinitions.Value.Select(e => e.LoggedErrorIdentifier).Where(i => i != null)
                ).Distinct().ToList();
            }
            else
            {
                return this.childConfigurations.SelectMany(c => c.GetErrorDefinitionParameterIdentifiers()).Distinct().ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Error definition names, deduplicated in both branches.
        /// </summary>
        private IReadOnlyCollection<string> MergeErrorDefinitionNames()
        {
            if (this.lazyErrorDefinitions.IsValueCreated)
            {
                return this.lazyErrorDefinitions.Value.Select(e => e.Name).Distinct().ToList().AsReadOnly();
            }
            else
            {
                return this.childConfigurations.SelectMany(c => c.GetErrorDefinitionNames()).Distinct().ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Distinct collapses a group shared by several definitions to one entry.
        /// </summary>
        private IReadOnlyCollection<string> MergeErrorDefinitionGroups()
        {
            if (this.lazyErrorDefinitions.IsValueCreated)
            {
                return this.lazyErrorDefinitions.Value.Select(e => e.Group).Distinct().ToList().AsReadOnly();
            }
            else
            {
                return this.childConfigurations.SelectMany(c => c.GetErrorDefinitionGroups()).Distinct().ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Distinct makes each id appear once even when several kept definitions carry the same id.
        /// </summary>
        private IReadOnlyCollection<int> MergeEventDefinitionIds()
        {
            if (this.lazyEventDefinitions.IsValueCreated)
            {
                return this.lazyEventDefinitions.Value.Select(e => e.Id).Distinct().ToList().AsReadOnly();
            }
            else
            {
                return this.childConfigurations.SelectMany(c => c.GetEventDefinitionIds()).Distinct().ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Id codes from the merged definitions or from each child, deduplicated in both branches.
        /// </summary>
        private IReadOnlyCollection<string> MergeEventDefinitionIdCodes()
        {
            if (this.lazyEventDefinitions.IsValueCreated)
            {
                return this.lazyEventDefinitions.Value.Select(e => e.IdCode).Distinct().ToList().AsReadOnly();
            }
            else
            {
                return this.childConfigurations.SelectMany(c => c.GetEventDefinitionIdCodes()).Distinct().ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// The first branch groups the merged definitions by ApplicationName. The fallback flattens
        /// each child's dictionary entries, groups them by key and joins the id lists. Example:
        /// child one gives X to 1,2; child two gives X to 2,3 and Y to 5; the result is X to 1,2,3
        /// and Y to 5.
        /// </summary>
        private IReadOnlyDictionary<string, IReadOnlyCollection<int>> MergeEventDefinitionQualifiedIds()
        {
            if (this.lazyEventDefinitions.IsValueCreated)
            {
                return this.lazyEventDefinitions.Value.
                    GroupBy(e => e.ApplicationName).
                    ToDictionary(g => g.Key, g => g.Select(v => v.Id).Distinct().ToList().AsReadOnly() as IReadOnlyCollection<int>);
            }
            else
            {
                return this.childConfigurations.SelectMany(c => c.GetEventDefinitionQualifiedIds()).
                    GroupBy(kv => kv.Key).ToDictionary(g => g.Key, g => g.SelectMany(v => v.Value).Distinct().ToList().AsReadOnly() as IReadOnlyCollection<int>);
            }
        }

        #region overrides
        public override IReadOnlyCollection<Application> GetApplications()
        {
            return this.lazyApplications.Value;
        }

        /// <summary>
        /// Computed once per view; an empty view reports false.
        /// </summary>
        public override bool HasParameters => this.lazyHasParameters.Value;

        /// <summary>
        /// The first call runs the full merge, or the extension from the previous view. Later calls
        /// return the same instance.
        /// </summary>
        public override IReadOnlyCollection<Parameter> GetParameters()
        {
            return this.lazyParameters.Value;
        }

        public override IReadOnlyCollection<Parameter> GetParametersOfType(params ParameterType[] types)
        {
            // A null array is rejected before any child is asked.
            if (types == null)
            {
                throw new ArgumentNullException(nameof(types));
            }

            // Either the child configs have parameters or they don't, so no need to cache this.
            if (types.Contains(ParameterType.StandardParameter) && types.Contains(ParameterType.VirtualParameter))
            {
                // When both standard and virtual parameters are requested, the cached merged list
                // is reused instead of filtering per child.
                return this.GetParameters();
            }
            else
            {
                // Any other type filter goes to every child with the same array and is combined
                // fresh on each call, with no cache.
                return this.childConfigurations.SelectMany(c => c.GetParametersOfType(types)).Distinct(EqualityComparers.Parameter).ToList().AsReadOnly();
            }
        }

        public override IReadOnlyCollection<IParameterTreeGroup> GetParameterGroups()
        {
            return this.lazyParameterGroups.Value;
        }

        public override Parameter FindParameterByIdentifier(string identifier)
        {
            if (identifier == null)
            {
                throw new ArgumentNullException(nameof(identifier));
            }
            if (this.cachedParametersByIdentifier.TryGetValue(identifier, out Parameter param))
            {
                return param;
            }
            // Children are asked in order and the first non-null result wins, so an earlier child
            // shadows later children with the same identifier.
            param = this.childConfigurations.Select(c => c.FindParameterByIdentifier(identifier)).FirstOrDefault(p => p != null);
            // The result, null included, is stored under the identifier. Two concurrent first
            // calls may both query the children, and the later write to the cache stands.
            this.cachedParametersByIdentifier[identifier] = param;
            return param;
        }

        public override IReadOnlyCollection<Parameter> FindParametersByIdentifiers(IEnumerable<string> identifiers)
        {
            if (identifiers == null)
            {
                throw new ArgumentNullException(nameof(identifiers));
            }
            // The incoming identifiers may be an enumerator, so we need to convert it
            // to a list and enumerate it many times.
            List<string> identifiersList = identifiers.ToList();
            // Each child receives the whole list and returns its matches. Keys no child knows
            // contribute nothing, and the combined result is deduplicated but not cached.
            return this.childConfigurations.SelectMany(c => c.FindParametersByIdentifiers(identifiersList)).Distinct(EqualityComparers.Parameter).ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<string> GetParameterIdentifiers()
        {
            return this.lazyParameterIdentifiers.Value;
        }

        public override IReadOnlyCollection<Parameter> FindParametersByIdentifierWithoutApp(string identifierWithoutApp)
        {
            if (identifierWithoutApp == null)
            {
                throw new ArgumentNullException(nameof(identifierWithoutApp));
            }
            if (this.cachedParametersByIdentifierWithoutApp.TryGetValue(identifierWithoutApp, out IReadOnlyCollection<Parameter> param))
            {
                return param;
            }
            // Unlike the single-identifier lookup, every child contributes here. The merged
            // collection, possibly empty, is what gets cached.
            param = this.childConfigurations.SelectMany(c => c.FindParametersByIdentifierWithoutApp(identifierWithoutApp)).Distinct(EqualityComparers.Parameter).ToList().AsReadOnly();
            this.cachedParametersByIdentifierWithoutApp[identifierWithoutApp] = param;
            return param;
        }

        public override IReadOnlyCollection<Parameter> FindParametersByIdentifiersWithoutApp(IEnumerable<string> identifiersWithoutApp)
        {
            if (identifiersWithoutApp == null)
            {
                throw new ArgumentNullException(nameof(identifiersWithoutApp));
            }
            // The incoming identifiers may be an enumerator, so we need to convert it
            // to a list and enumerate it many times.
            List<string> identifiersWithoutAppList = identifiersWithoutApp.ToList();
            // Every child gets the same materialized list; results are deduplicated with the
            // Parameter comparer and not cached.
            return this.childConfigurations.SelectMany(c => c.
                FindParametersByIdentifiersWithoutApp(identifiersWithoutAppList)).Distinct(EqualityComparers.Parameter).ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<string> GetParameterIdentifiersWithoutApp()
        {
            return this.lazyParameterIdentifiersWithoutApp.Value;
        }

        public override IReadOnlyCollection<Parameter> FindParametersByName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (this.cachedParametersByName.TryGetValue(name, out IReadOnlyCollection<Parameter> param))
            {
                return param;
            }
            // All children contribute matching parameters, and the deduplicated result is cached
            // per name, even when it is empty.
            param = this.childConfigurations.SelectMany(c => c.FindParametersByName(name)).Distinct(EqualityComparers.Parameter).ToList().AsReadOnly();
            this.cachedParametersByName[name] = param;
            return param;
        }

        public override IReadOnlyCollection<Parameter> FindParametersByNames(IEnumerable<string> names)
        {
            if (names == null)
            {
                throw new ArgumentNullException(nameof(names));
            }
            // The incoming identifiers may be an enumerator, so we need to convert it
            // to a list and enumerate it many times.
            List<string> namesList = names.ToList();
            // Combined from every child on each call, without the per-name cache used by
            // FindParametersByName.
            return this.childConfigurations.SelectMany(c => c.FindParametersByNames(namesList)).Distinct(EqualityComparers.Parameter).ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<string> GetParameterNames()
        {
            return this.lazyParameterNames.Value;
        }

        public override IReadOnlyCollection<Channel> GetChannels()
        {
            return this.lazyChannels.Value;
        }

        public override ChannelIdRange? ChannelIdRange
        {
            get
            {
                // Children without a range are skipped. If none has one, the view reports null.
                List<ChannelIdRange?> ranges = this.childConfigurations.Select(c => c.ChannelIdRange).Where(cr => cr.HasValue).ToList();
                if (ranges.Count == 0)
                {
                    return null;
                }
                else
                {
                    // The combined range runs from the smallest minimum to the largest maximum.
                    // Example: children with 100..199, none and 50..120 give 50..199.
                    ChannelIdRange range = ranges[0].Value;
                    uint min = range.MinimumId;
                    uint max = range.MaximumId;
                    for (int i = 1; i < ranges.Count; i++)
                    {
                        ChannelIdRange id = ranges[i].Value;
                        if (id.MinimumId < min)
                        {
                            min = id.MinimumId;
                        }
                        if (id.MaximumId > max)
                        {
                            max = id.MaximumId;
                        }
                    }
                    // The result also spans any gap between child ranges, and it is recomputed on
                    // every read.
                    return new ChannelIdRange(min, max);
                }
            }
        }

        public override Channel FindChannelById(uint id)
        {
            if (this.cachedChannelsById.TryGetValue(id, out Channel channel))
            {
                return channel;
            }
            // The first child in order that has the channel wins. A null result is cached too, so
            // the id is not searched again in this view.
            channel = this.childConfigurations.Select(c => c.FindChannelById(id)).FirstOrDefault(c => c != null);
            this.cachedChannelsById[id] = channel;
            return channel;
        }

        public override IReadOnlyDictionary<uint, Channel> FindChannelsByIds(IEnumerable<uint> ids)
        {
            if (ids == null)
            {
                throw new ArgumentNullException(nameof(ids));
            }
            // The incoming identifiers may be an enumerator, so we need to convert it
            // to a list and enumerate it many times.
            List<uint> idsList = ids.ToList();
            // When two children both return the same id, the earlier child's channel is kept.
            return new ReadOnlyDictionary<uint, Channel>(this.childConfigurations.SelectMany(c => c.FindChannelsByIds(idsList)).GroupBy(kv => kv.Key).ToDictionary(g => g.Key, g => g.First().Value));
        }

        public override bool HasConversions => this.lazyHasConversions.Value;

        public override IReadOnlyCollection<Conversion> GetConversions()
        {
            return this.lazyConversions.Value;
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

        public override IReadOnlyCollection<FormulaConversion> GetFormulaConversions()
        {
            return this.lazyFormulaConversions.Value;
        }

        public override Conversion FindConversionByName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (this.cachedConversionsByName.TryGetValue(name, out Conversion conv))
            {
                return conv;
            }
            // The first child that knows the name supplies the conversion. The result, null
            // included, is cached per name.
            conv = this.childConfigurations.Select(c => c.FindConversionByName(name)).FirstOrDefault(c => c != null);
            this.cachedConversionsByName[name] = conv;
            return conv;
        }

        public override IReadOnlyCollection<Conversion> FindConversionsByNames(IEnumerable<string> names)
        {
            if (names == null)
            {
                throw new ArgumentNullException(nameof(names));
            }
            // The incoming identifiers may be an enumerator, so we need to convert it
            // to a list and enumerate it many times.
            List<string> namesList = names.ToList();
            // All children contribute; duplicates are removed by the Conversion comparer and
            // nothing is cached.
            return this.childConfigurations.SelectMany(c => c.FindConversionsByNames(namesList)).Distinct(EqualityComparers.Conversion).ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<string> GetConversionNames()
        {
            // Returns the derived list once it exists, without asking anything else.
            if (this.lazyConversionNames.IsValueCreated)
            {
                return this.lazyConversionNames.Value;
            }
            if (this.lazyConversions.IsValueCreated)
            {
                // When only the merged conversions exist, this projects a new list on every call
                // and leaves lazyConversionNames unfilled.
                return this.lazyConversions.Value.Select(c => c.Name).ToList();
            }
            // Otherwise reading lazyConversionNames runs MergeConversionNames, which checks
            // lazyConversions again before falling back to the children.
            return this.lazyConversionNames.Value;
        }

        public override bool HasErrorDefinitions => this.lazyHasErrorDefinitions.Value;

        public override IReadOnlyCollection<ErrorDefinition> GetErrorDefinitions()
        {
            return this.lazyErrorDefinitions.Value;
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByParameterIdentifier(string parameterIdentifier)
        {
            if (parameterIdentifier == null)
            {
                throw new ArgumentNullException(nameof(parameterIdentifier));
            }
            if (this.cachedErrorDefinitionsByParameterIdentifier.TryGetValue(parameterIdentifier, out IReadOnlyCollection<ErrorDefinition> defs))
            {
                return defs;
            }
            // Every child contributes its definitions for the identifier. The deduplicated
            // collection, empty or not, is cached under that identifier.
            defs = this.childConfigurations.SelectMany(c => c.FindErrorDefinitionsByParameterIdentifier(parameterIdentifier)).Distinct(EqualityComparers.ErrorDefinition).ToList().AsReadOnly();
            this.cachedErrorDefinitionsByParameterIdentifier[parameterIdentifier] = defs;
            return defs;
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByParameterIdentifiers(IEnumerable<string> parameterIdentifiers)
        {
            if (parameterIdentifiers == null)
            {
                throw new ArgumentNullException(nameof(parameterIdentifiers));
            }
            // The incoming identifiers may be an enumerator, so we need to convert it
            // to a list and enumerate it many times.
            List<string> parameterIdentifiersList = parameterIdentifiers.ToList();
            // Combined from every child on each call, deduplicated with the ErrorDefinition
            // comparer and not cached.
            return this.childConfigurations.SelectMany(c => c.FindErrorDefinitionsByParameterIdentifiers(parameterIdentifiersList)).Distinct(EqualityComparers.ErrorDefinition).ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<string> GetErrorDefinitionParameterIdentifiers()
        {
            return this.lazyErrorDefinitionParameterIdentifiers.Value;
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByGroup(string group)
        {
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }
            if (this.cachedErrorDefinitionsByGroup.TryGetValue(group, out IReadOnlyCollection<ErrorDefinition> defs))
            {
                return defs;
            }
            // Collects the group's definitions from every child and caches the deduplicated
            // collection per group name.
            defs = this.childConfigurations.SelectMany(c => c.FindErrorDefinitionsByGroup(group)).Distinct(EqualityComparers.ErrorDefinition).ToList().AsReadOnly();
            this.cachedErrorDefinitionsByGroup[group] = defs;
            return defs;
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByGroups(IEnumerable<string> groups)
        {
            if (groups == null)
            {
                throw new ArgumentNullException(nameof(groups));
            }
            // The incoming identifiers may be an enumerator, so we need to convert it
            // to a list and enumerate it many times.
            List<string> groupsList = groups.ToList();
            // Every child gets the same group list, and the results are deduplicated but not
            // cached.
            return this.childConfigurations.SelectMany(c => c.FindErrorDefinitionsByGroups(groupsList)).Distinct(EqualityComparers.ErrorDefinition).ToList().AsReadOnly();
        }

        public override ErrorDefinition FindErrorDefinitionByName(string name)
        {
            // Relies on FindErrorDefinitionsByName for the null check and the cache, and returns
            // the first definition in child order, or default when none matches.
            return this.FindErrorDefinitionsByName(name).FirstOrDefault();
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (this.cachedErrorDefinitionsByName.TryGetValue(name, out IReadOnlyCollection<ErrorDefinition> defs))
            {
                return defs;
            }
            // All children contribute definitions with this name, so the cached collection can
            // hold more than one entry.
            defs = this.childConfigurations.SelectMany(c => c.FindErrorDefinitionsByName(name)).Distinct(EqualityComparers.ErrorDefinition).ToList().AsReadOnly();
            this.cachedErrorDefinitionsByName[name] = defs;
            return defs;
        }

        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByNames(IEnumerable<string> names)
        {
            if (names == null)
            {
                throw new ArgumentNullException(nameof(names));
            }
            // The incoming identifiers may be an enumerator, so we need to convert it
            // to a list and enumerate it many times.
            List<string> namesList = names.ToList();
            // Combined from every child on each call, without caching.
            return this.childConfigurations.SelectMany(c => c.FindErrorDefinitionsByNames(namesList)).Distinct(EqualityComparers.ErrorDefinition).ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<string> GetErrorDefinitionGroups()
        {
            return this.lazyErrorDefinitionGroups.Value;
        }

        public override IReadOnlyCollection<string> GetErrorDefinitionNames()
        {
            return this.lazyErrorDefinitionNames.Value;
        }

        public override bool HasEventDefinitions => this.lazyHasEventDefinitions.Value;

        public override IReadOnlyCollection<EventDefinition> GetEventDefinitions()
        {
            return this.lazyEventDefinitions.Value;
        }

        public override EventDefinition FindEventDefinitionById(int id)
        {
            // The id is an int, so no null check is needed before the cache lookup.
            if (this.cachedEventDefinitionsById.TryGetValue(id, out EventDefinition evd))
            {
                return evd;
            }
            // The first child in order with a definition for this id wins, and null is cached for
            // ids no child has.
            evd = this.childConfigurations.Select(c => c.FindEventDefinitionById(id)).FirstOrDefault(e => e != null);
            this.cachedEventDefinitionsById[id] = evd;
            return evd;
        }

        public override IReadOnlyCollection<EventDefinition> FindEventDefinitionsByIds(IEnumerable<int> ids)
        {
            if (ids == null)
            {
                throw new ArgumentNullException(nameof(ids));
            }
            // The incoming identifiers may be an enumerator, so we need to convert it
            // to a list and enumerate it many times.
            List<int> idsList = ids.ToList();
            // Each child gets the same materialized id list, and the results are deduplicated but
            // not cached.
            return this.childConfigurations.SelectMany(c => c.FindEventDefinitionsByIds(idsList)).Distinct(EqualityComparers.EventDefinition).ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<int> GetEventDefinitionIds()
        {
            return this.lazyEventDefinitionIds.Value;
        }

        public override EventDefinition FindEventDefinitionByIdCode(string idCode)
        {
            if (idCode == null)
            {
                throw new ArgumentNullException(nameof(idCode));
            }
            if (this.cachedEventDefinitionsByIdCode.TryGetValue(idCode, out EventDefinition evd))
            {
                return evd;
            }
            // The first child in order with a match wins; its result, null included, is cached
            // under the id code.
            evd = this.childConfigurations.Select(c => c.FindEventDefinitionByIdCode(idCode)).FirstOrDefault(e => e != null);
            this.cachedEventDefinitionsByIdCode[idCode] = evd;
            return evd;
        }

        public override IReadOnlyCollection<EventDefinition> FindEventDefinitionsByIdCodes(IEnumerable<string> idCodes)
        {
            if (idCodes == null)
            {
                throw new ArgumentNullException(nameof(idCodes));
            }
            // The incoming identifiers may be an enumerator, so we need to convert it
            // to a list and enumerate it many times.
            List<string> idCodesList = idCodes.ToList();
            // Combined from every child on each call and deduplicated with the EventDefinition
            // comparer.
            return this.childConfigurations.SelectMany(c => c.FindEventDefinitionsByIdCodes(idCodesList)).Distinct(EqualityComparers.EventDefinition).ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<string> GetEventDefinitionIdCodes()
        {
            return this.lazyEventDefinitionIdCodes.Value;
        }

        public override EventDefinition FindEventDefinitionByQualifiedId(string applicationName, int id)
        {
            if (applicationName == null)
            {
                throw new ArgumentNullException(nameof(applicationName));
            }
            // The id is written as at least four uppercase hex digits before the colon, for
            // example 26 becomes 001A:App. Hex digits contain no colon, so the first colon always
            // separates the two parts and each pair gets its own key.
            string cacheKey = id.ToString("X4") + ":" + applicationName;
            if (this.cachedEventDefinitionsByQualifiedId.TryGetValue(cacheKey, out EventDefinition evd))
            {
                return evd;
            }
            // Children are searched in order for the pair, and the first non-null definition is
            // kept and cached.
            evd = this.childConfigurations.Select(c => c.FindEventDefinitionByQualifiedId(applicationName, id)).FirstOrDefault(e => e != null);
            this.cachedEventDefinitionsByQualifiedId[cacheKey] = evd;
            return evd;
        }

        public override IReadOnlyCollection<EventDefinition> FindEventDefinitionsByQualifiedIds(IEnumerable<Tuple<string, int>> qualifiedIds)
        {
            if (qualifiedIds == null)
            {
                throw new ArgumentNullException(nameof(qualifiedIds));
            }
            // The incoming identifiers may be an enumerator, so we need to convert it
            // to a list and enumerate it many times.
            List<Tuple<string, int>> qualifiedIdsList = qualifiedIds.ToList();
            // Each child receives the whole list of pairs; the results are deduplicated and not
            // cached.
            return this.childConfigurations.SelectMany(c => c.FindEventDefinitionsByQualifiedIds(qualifiedIdsList)).Distinct(EqualityComparers.EventDefinition).ToList().AsReadOnly();
        }

        public override IReadOnlyDictionary<string, IReadOnlyCollection<int>> GetEventDefinitionQualifiedIds()
        {
            // Built once per view by MergeEventDefinitionQualifiedIds, from whichever source is
            // available at the first read.
            return this.lazyEventDefinitionQualifiedIds.Value;
        }
        #endregion
    }
}
