/*
 * Serves configuration queries from a block store of protobuf records, using an FFCLayout message
 * parsed once from the reader to find each section's block lists, lookup indexes, filters and
 * per-application scroll regions. Whole collections are read on first use and cached in Lazy
 * fields. Single and batch lookups go to the reader's index lookups or to the channel ref table
 * instead, though several of them reuse a cached collection once its IsValueCreated is true. Each
 * Application gets its own lazies from MakeApplication, which either slice the global caches or
 * scroll only that application's regions. Every record is wrapped with the application name found
 * by indexing its section's application groups with the record's ApplicationGroupIndex, and
 * ResolveAll forces the main caches in parallel so later calls take the cached branches.
 */
using Google.Protobuf;
using SELNEVO.Configuration;
using SELNEVO.FFC.Protobuf;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace SELNEVO.FFC.Configuration
{
    /// <summary>
    /// Every field is assigned in the constructor and never reassigned. What changes over the
    /// object's life is only which lazy values have been created, and several methods branch on
    /// that.
    /// </summary>
    public class FastConfiguration : SELNEVO.Configuration.Configuration
    {
        /// <summary>
        /// Source of blocks, records, index keys and keyed lookups. It is kept because each lazy
        /// factory and lookup reads from it when first called, not during construction.
        /// </summary>
        private readonly FastConfigDataReader dataReader;
        /// <summary>
        /// Parsed once in the constructor. A null section such as Parameters or Channels means that
        /// section is absent, and each accessor returns an empty result, false or null for it.
        /// </summary>
        private readonly Format.Protobuf.FFCLayout layout;
        /// <summary>
        /// All parameters keyed by the block number and uncompressed offset of their record. It is
        /// filled by FetchParametersByRef and reused by FetchParameters, the per-application
        /// grouping and each application's parameter lookup.
        /// </summary>
        private readonly Lazy<IDictionary<RecordRef, Parameter>> lazyParametersByRef;
        private readonly Lazy<IReadOnlyCollection<Parameter>> lazyParameters;
        /// <summary>
        /// Slot i holds the channel whose id is FirstChannelId plus i. The array length is the
        /// channel ref table size, and slots with no channel record stay null.
        /// </summary>
        private readonly Lazy<Channel[]> lazyChannelsById;
        private readonly Lazy<IReadOnlyCollection<Channel>> lazyChannels;
        private readonly Lazy<IReadOnlyCollection<Application>> lazyApplications;
        private readonly Lazy<IReadOnlyCollection<Conversion>> lazyConversions;
        private readonly Lazy<IReadOnlyCollection<RationalConversion>> lazyRationalConversions;
        private readonly Lazy<IReadOnlyCollection<TableConversion>> lazyTableConversions;
        private readonly Lazy<IReadOnlyCollection<TextConversion>> lazyTextConversions;
        private readonly Lazy<IReadOnlyCollection<FormulaConversion>> lazyFormulaConversions;
        private readonly Lazy<IReadOnlyCollection<ErrorDefinition>> lazyErrorDefinitions;
        private readonly Lazy<IReadOnlyCollection<EventDefinition>> lazyEventDefinitions;
        /// <summary>
        /// Groupings by ApplicationName built from the matching global cache. An application's lazy
        /// reads one of these only after it has seen that cache already created.
        /// </summary>
        private readonly Lazy<IDictionary<string, ReadOnlyCollection<Parameter>>> lazyParametersByApp;
        private readonly Lazy<IDictionary<string, ReadOnlyCollection<Conversion>>> lazyConversionsByApp;
        private readonly Lazy<IDictionary<string, ReadOnlyCollection<ErrorDefinition>>> lazyErrorDefinitionsByApp;
        private readonly Lazy<IDictionary<string, ReadOnlyCollection<EventDefinition>>> lazyEventDefinitionsByApp;

        /// <summary>
        /// Raw protobuf parameter groups keyed by record position, against which the application
        /// group trees resolve child group refs.
        /// </summary>
        private readonly Lazy<IDictionary<RecordRef, Format.Protobuf.ParameterGroup>> lazyApbParameterGroupsByRef;

        public FastConfiguration(FastConfigDataReader dataReader)
        {
            // Checked before anything else, because the layout parse below and every lazy factory
            // dereference the reader.
            if (dataReader == null) throw new ArgumentNullException(nameof(dataReader));
            this.dataReader = dataReader;

            // The layout is the only data read eagerly; all record blocks are read later through
            // the lazies or lookups.
            layout = Format.Protobuf.FFCLayout.Parser.ParseFrom(dataReader.Layout);

            // A Lazy built with only a factory uses ExecutionAndPublication, so each factory runs
            // at most once even under concurrent reads from ResolveAll. A thrown exception is
            // cached and rethrown on later reads.
            lazyParametersByRef = new Lazy<IDictionary<RecordRef, Parameter>>(FetchParametersByRef);
            lazyParameters = new Lazy<IReadOnlyCollection<Parameter>>(FetchParameters);
            lazyApbParameterGroupsByRef = new Lazy<IDictionary<RecordRef, Format.Protobuf.ParameterGroup>>(FetchApbParameterGroupsByRef);

            lazyChannelsById = new Lazy<Channel[]>(FetchChannelsById);
            lazyChannels = new Lazy<IReadOnlyCollection<Channel>>(FetchChannels);

            lazyApplications = new Lazy<IReadOnlyCollection<Application>>(FetchApplications);

            lazyConversions = new Lazy<IReadOnlyCollection<Conversion>>(FetchConversions);
            lazyRationalConversions = new Lazy<IReadOnlyCollection<RationalConversion>>(FetchRationalConversions);
            lazyTableConversions = new Lazy<IReadOnlyCollection<TableConversion>>(FetchTableConversions);
            lazyTextConversions = new Lazy<IReadOnlyCollection<TextConversion>>(FetchTextConversions);
            lazyFormulaConversions = new Lazy<IReadOnlyCollection<FormulaConversion>>(FetchFormulaConversions);

            lazyErrorDefinitions = new Lazy<IReadOnlyCollection<ErrorDefinition>>(FetchErrorDefinitions);
            lazyEventDefinitions = new Lazy<IReadOnlyCollection<EventDefinition>>(FetchEventDefinitions);

            // Groups every loaded parameter by application name. For example, parameters of
            // applications A, B, A give two keys, with A holding two entries. Reading this forces
            // lazyParametersByRef.
            lazyParametersByApp = new Lazy<IDictionary<string, ReadOnlyCollection<Parameter>>>(() =>
                lazyParametersByRef.Value.Values
                                   .GroupBy(p => p.ApplicationName)
                                   .ToDictionary(g => g.Key, g => g.ToList().AsReadOnly()));

            lazyConversionsByApp = new Lazy<IDictionary<string, ReadOnlyCollection<Conversion>>>(() =>
                lazyConversions.Value
                               .GroupBy(c => c.ApplicationName)
                               .ToDictionary(g => g.Key, g => g.ToList().AsReadOnly()));

            lazyErrorDefinitionsByApp = new Lazy<IDictionary<string, ReadOnlyCollection<ErrorDefinition>>>(() =>
                lazyErrorDefinitions.Value
                                    .GroupBy(e => e.ApplicationName)
                                    .ToDictionary(g => g.Key, g => g.ToList().AsReadOnly()));

            lazyEventDefinitionsByApp = new Lazy<IDictionary<string, ReadOnlyCollection<EventDefinition>>>(() =>
                lazyEventDefinitions.Value
                                    .GroupBy(e => e.ApplicationName)
                                    .ToDictionary(g => g.Key, g => g.ToList().AsReadOnly()));
        }

        public override void ResolveAll()
        {
            // Forces six base caches concurrently. Each inner task is attached to the outer one,
            // the outer task waits for all of them, and Wait blocks the caller until all finish,
            // surfacing any factory exception inside an AggregateException. Collections derived
            // from these, such as lazyParameters or lazyChannels, are not forced here but become
            // cheap to build afterwards.
            Task.Factory.StartNew(
                () => Task.WaitAll(
                    Task.Factory.StartNew(() => lazyApbParameterGroupsByRef.Value, TaskCreationOptions.AttachedToParent),
                    Task.Factory.StartNew(() => lazyParametersByRef.Value, TaskCreationOptions.AttachedToParent),
                    Task.Factory.StartNew(() => lazyChannelsById.Value, TaskCreationOptions.AttachedToParent),
                    Task.Factory.StartNew(() => lazyConversions.Value, TaskCreationOptions.AttachedToParent),
                    Task.Factory.StartNew(() => lazyErrorDefinitions.Value, TaskCreationOptions.AttachedToParent),
                    Task.Factory.StartNew(() => lazyEventDefinitions.Value, TaskCreationOptions.AttachedToParent)
                )).Wait();
        }

        /// <summary>
        /// Walks the index blocks under a summary index ref and flattens their keys, so the result
        /// lists every key the index holds, in the order the reader yields the blocks.
        /// </summary>
        private IEnumerable<string> GetIndexKeys(BlockRef summaryIndexBlockRef) =>
            dataReader.GetIndexBlocks(summaryIndexBlockRef)
                      .SelectMany(indexBlock => indexBlock.Keys);

        #region Applications

        private IReadOnlyCollection<Application> FetchApplications()
        {
            // Applications come from the layout's map, keyed by application name; a null or empty
            // map gives an empty list.
            var applications = layout.Applications;
            if (applications == null || applications.Count == 0) return ImmutableList<Application>.Empty;
            // Each entry becomes an application whose contents are still unread, since the lazies
            // built in MakeApplication defer all block reads.
            return applications.Select(kv => MakeApplication(kv.Key, kv.Value)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Builds one application from lazies that share state with this configuration. Each one
        /// first checks whether the matching global cache exists and, if so, slices it; otherwise
        /// it scrolls only this application's region of the blocks. Nothing is read until the
        /// application's members are used.
        /// </summary>
        private Application MakeApplication(
            string name,
            Format.Protobuf.Application apbApplication)
        {
            // Parameters of this application keyed by record position. GetParametersByRefs
            // resolves a parameter group's member refs against it.
            Lazy<IDictionary<RecordRef, Parameter>> lazyAppParametersByRef =
                new Lazy<IDictionary<RecordRef, Parameter>>(() =>
                {
                    // When the global table is already loaded it is returned as is, holding
                    // parameters of every application. Lookups by ref still find this
                    // application's entries, because each ref names one record position.
                    if (lazyParametersByRef.IsValueCreated) return lazyParametersByRef.Value;
                    var parameters = layout.Parameters;
                    // The application's parameter region is found by matching its name against the
                    // parameter section's application groups. No match, or no parameter section,
                    // yields an empty table.
                    var appGroup = parameters?.ApplicationGroups?.FirstOrDefault(a => a.Name == name);
                    if (appGroup == null) return ImmutableDictionary<RecordRef, Parameter>.Empty;
                    // ScrollRecordsByRefs builds refs from block number and uncompressed offset
                    // just as FetchRecordsWithRefs does, so the keys here have the same form as in
                    // the global table.
                    return ScrollRecordsByRefs(Format.Protobuf.Parameter.Parser, parameters.ParameterBlocks, appGroup.AllParameters)
                        .ToDictionary(rr => rr.Item2, rr => (Parameter)new FastConfigParameter(name, rr.Item1));
                });
            // Flat list of this application's parameters.
            Lazy<IReadOnlyCollection<Parameter>> lazyAppParameters =
                new Lazy<IReadOnlyCollection<Parameter>>(() =>
                {
                    // With the global table loaded, the grouped view is used. An application with
                    // no parameters is absent from the grouping and gets an empty list.
                    if (lazyParametersByRef.IsValueCreated)
                        return lazyParametersByApp.Value.TryGetValue(name, out var appParameters)
                            ? appParameters
                            : ImmutableList<Parameter>.Empty;
                    // Otherwise the list is taken from the per-application table, which reads the
                    // application's scroll region on first use.
                    return lazyAppParametersByRef.Value.Values.ToList().AsReadOnly();
                });

            // Resolves raw parameter groups by ref from the global group table, which this loads
            // on first call. An unknown ref makes the dictionary indexer throw
            // KeyNotFoundException once the returned sequence is enumerated.
            IEnumerable<Format.Protobuf.ParameterGroup> GetApbParameterGroupsByRefs(IEnumerable<RecordRef> recordRefs)
            {
                var apbParameterGroupsByRef = lazyApbParameterGroupsByRef.Value;
                return recordRefs.Select(r => apbParameterGroupsByRef[r]);
            }

            // Resolves parameters by ref against the per-application table. Lookups run lazily as
            // the returned sequence is enumerated, and a missing ref throws KeyNotFoundException.
            IEnumerable<Parameter> GetParametersByRefs(IEnumerable<RecordRef> recordRefs)
            {
                var parametersByRef = lazyAppParametersByRef.Value;
                return recordRefs.Select(r => parametersByRef[r]);
            }

            // Channels referenced by this application's parameters, taken from the full channel
            // array. Reading this loads both the application's parameters and every channel.
            Lazy<IReadOnlyCollection<Channel>> lazyAppChannels =
                new Lazy<IReadOnlyCollection<Channel>>(() =>
                {
                    // No channel section means no channel id range either, so the application has
                    // no channels.
                    if (layout.Channels == null || !ChannelIdRange.HasValue) return ImmutableList<Channel>.Empty;
                    // Ids used by several parameters are kept once, in order of first appearance.
                    var channelIds = lazyAppParameters.Value.SelectMany(p => p.ChannelIds).Distinct().ToList();
                    var minimumId = ChannelIdRange.Value.MinimumId;
                    var channelsById = lazyChannelsById.Value;
                    var appChannels = new List<Channel>(channelIds.Count);
                    // The array slot is the id minus the range minimum; for example, with minimum
                    // 100, channel id 105 reads slot 5.
                    foreach (var id in channelIds)
                        appChannels.Add(channelsById[id - minimumId]);
                    return appChannels;
                });
            // Conversions of this application, either sliced from the grouped global cache or
            // scrolled from the application's own region in the conversion blocks.
            Lazy<IReadOnlyCollection<Conversion>> lazyAppConversions =
                new Lazy<IReadOnlyCollection<Conversion>>(() =>
                {
                    // An application with no conversions has no key in the grouping and gets an
                    // empty list.
                    if (lazyConversions.IsValueCreated)
                        return lazyConversionsByApp.Value.TryGetValue(name, out var appConversions)
                            ? appConversions
                            : ImmutableList<Conversion>.Empty;
                    // Without a conversion section, or without a group of this name, the
                    // application has no conversions.
                    var appGroup = layout.Conversions?.ApplicationGroups?.FirstOrDefault(a => a.Name == name);
                    if (appGroup == null) return ImmutableList<Conversion>.Empty;
                    // Each record in the group's All region is wrapped by FastConfigConversion.Of
                    // with this application's name.
                    return lazyConversions.IsValueCreated
                        ? lazyConversions.Value.Where(c => c.ApplicationName == name).ToList().AsReadOnly()
                        : dataReader.ScrollRecords(Format.Protobuf.Conversion.Parser, layout.Conversions.ConversionBlocks, appGroup.All)
                                    .Select(c => FastConfigConversion.Of(name, c))
                                    .ToList().AsReadOnly();
                });
            // Error definitions follow the same two paths as conversions: the grouped global cache
            // when it exists, else the records of this application's All region in the error
            // definition blocks.
            Lazy<IReadOnlyCollection<ErrorDefinition>> lazyAppErrorDefinitions =
                new Lazy<IReadOnlyCollection<ErrorDefinition>>(() =>
                {
                    if (lazyErrorDefinitions.IsValueCreated)
                        return lazyErrorDefinitionsByApp.Value.TryGetValue(name, out var appErrorDefinitions)
                            ? appErrorDefinitions
                            : ImmutableList<ErrorDefinition>.Empty;
                    var appGroup = layout.ErrorDefinitions?.ApplicationGroups?.FirstOrDefault(a => a.Name == name);
                    if (appGroup == null) return ImmutableList<ErrorDefinition>.Empty;
                    return lazyErrorDefinitions.IsValueCreated
                        ? lazyErrorDefinitions.Value.Where(c => c.ApplicationName == name).ToList().AsReadOnly()
                        : dataReader.ScrollRecords(Format.Protobuf.ErrorDefinition.Parser, layout.ErrorDefinitions.ErrorDefinitionBlocks, appGroup.All)
                                                                           .Select(e => new FastConfigErrorDefinition(name, e))
                                                                           .ToList().AsReadOnly();
                });
            // Event definitions use the same pattern against the event definition section.
            Lazy<IReadOnlyCollection<EventDefinition>> lazyAppEventDefinitions =
                new Lazy<IReadOnlyCollection<EventDefinition>>(() =>
                {
                    if (lazyEventDefinitions.IsValueCreated)
                        return lazyEventDefinitionsByApp.Value.TryGetValue(name, out var appEventDefinitions)
                            ? appEventDefinitions
                            : ImmutableList<EventDefinition>.Empty;
                    var appGroup = layout.EventDefinitions?.ApplicationGroups?.FirstOrDefault(a => a.Name == name);
                    if (appGroup == null) return ImmutableList<EventDefinition>.Empty;
                    return lazyEventDefinitions.IsValueCreated
                        ? lazyEventDefinitions.Value.Where(c => c.ApplicationName == name).ToList().AsReadOnly()
                        : dataReader.ScrollRecords(Format.Protobuf.EventDefinition.Parser, layout.EventDefinitions.EventDefinitionBlocks, appGroup.All)
                                                                           .Select(e => new FastConfigEventDefinition(name, e))
                                                                           .ToList().AsReadOnly();
                });

            // Top-level groups and top-level parameters of this application's parameter tree. Both
            // are read from one root group, which is resolved only once.
            Lazy<IReadOnlyCollection<ParameterGroup>> lazyParameterGroups;
            Lazy<IReadOnlyCollection<Parameter>> lazyRootParameters;
            // The root group ref lives on the application's entry in the parameter section; an
            // application without such an entry gets empty groups and parameters.
            var parameterAppGroup = layout.Parameters?.ApplicationGroups?.FirstOrDefault(a => a.Name == name);
            if (parameterAppGroup != null)
            {
                var rootGroupRef = parameterAppGroup.RootGroup;
                // Single applies to a sequence built from one ref, so it yields that one root
                // group. The group receives the two resolver functions, so it can look up children
                // by ref when asked.
                var lazyRootGroup = new Lazy<ParameterGroup>(() =>
                    GetApbParameterGroupsByRefs(new[] { rootGroupRef })
                        .Select(rootGroup => new FastConfigParameterGroup(
                            name, rootGroup,
                            GetApbParameterGroupsByRefs,
                            GetParametersByRefs))
                        .Single());
                // Children of the root become the application's groups. Reading either lazy builds
                // the root and loads the global group table.
                lazyParameterGroups = new Lazy<IReadOnlyCollection<ParameterGroup>>(() => lazyRootGroup.Value.GetChildParameterGroups());
                lazyRootParameters = new Lazy<IReadOnlyCollection<Parameter>>(() => lazyRootGroup.Value.GetChildParameters());
            }
            else
            {
                lazyParameterGroups = new Lazy<IReadOnlyCollection<ParameterGroup>>(() => ImmutableList<ParameterGroup>.Empty);
                lazyRootParameters = new Lazy<IReadOnlyCollection<Parameter>>(() => ImmutableList<Parameter>.Empty);
            }
            // The application holds only lazies, so constructing it reads nothing beyond the
            // layout already parsed.
            return new FastConfigApplication(name, apbApplication, lazyParameterGroups, lazyRootParameters, lazyAppParameters, lazyAppChannels, lazyAppConversions, lazyAppErrorDefinitions, lazyAppEventDefinitions);
        }

        #endregion

        #region Scrolling

        /// <summary>
        /// Reads scrollRegion.RecordCount consecutive records starting at the region's record ref
        /// and yields each with its own position, running across block boundaries. Nothing is read
        /// until the sequence is enumerated.
        /// </summary>
        private IEnumerable<(T, RecordRef)> ScrollRecordsByRefs<T>(
            MessageParser<T> parser, BlockList blockList, ScrollRegion scrollRegion) where T:IMessage<T>
        {
            var recordCount = scrollRegion.RecordCount;
            // A zero-count region yields nothing and reads no block.
            if (recordCount == 0) yield break;
            var initialRecordRef = scrollRegion.RecordRef;
            var blockNumber = initialRecordRef.BlockNumber;
            // Only the first block is positioned at the region's starting offset; later blocks are
            // read from their start.
            FastConfigRecordParser<T> recordParser = parser.OfBlock(dataReader.GetBlock(blockList.BlockRef(blockNumber)))
                                                           .Seek(initialRecordRef.UncompressedOffset);
            for (int i = 0; i < recordCount; i++)
            {
                T record;
                int uncompressedOffset = 0;
                // ReadRecord gives null at the end of the current block, so the loop moves to the
                // next block number and retries. The offset is the one the parser reports for the
                // record it returned.
                while ((record = recordParser.ReadRecord(out uncompressedOffset)) == null)
                {
                    // The block number is advanced before it is used, so the yielded ref names the
                    // block the record actually came from. For example, a region starting in block
                    // 3 whose last two records lie in the next block reports block 4 for those
                    // two.
                    recordParser = parser.OfBlock(dataReader.GetBlock(blockList.BlockRef(++blockNumber)));
                }
                yield return (record, new RecordRef
                {
                    BlockNumber = blockNumber,
                    UncompressedOffset = uncompressedOffset
                });
            }
        }

        #endregion

        #region Parameters

        /// <summary>
        /// A missing parameter section makes the lifted comparison null &gt; 0, which is false, so
        /// this returns false rather than throwing.
        /// </summary>
        public override bool HasParameters => layout.Parameters?.ParameterCount > 0;

        public override IReadOnlyCollection<Application> GetApplications() => lazyApplications.Value;

        public override IReadOnlyCollection<Parameter> GetParameters() => lazyParameters.Value;

        /// <summary>
        /// Returns parameters of the requested types by scrolling the type-specific regions of
        /// every application group, without loading the global parameter table.
        /// </summary>
        public override IReadOnlyCollection<Parameter> GetParametersOfType(params ParameterType[] types)
        {
            var parameters = layout.Parameters;
            if (parameters == null) return ImmutableList<Parameter>.Empty;
            // Asking for both types is the same as asking for all parameters, so the cached full
            // list is used.
            if (types.Contains(ParameterType.StandardParameter) && types.Contains(ParameterType.VirtualParameter))
                return GetParameters();
            // Collects the standard regions first and then the virtual ones, taken from each
            // application group that has such a region.
            var regions = new List<ScrollRegion>();
            if (types.Contains(ParameterType.StandardParameter))
            {
                regions.AddRange(parameters.ApplicationGroups.Select(a => a.StandardParameters).Where(r => r != null));
            }
            if (types.Contains(ParameterType.VirtualParameter))
            {
                regions.AddRange(parameters.ApplicationGroups.Select(a => a.VirtualParameters).Where(r => r != null));
            }
            // No types, or only types other than these two, give no regions and an empty result.
            if (regions.Count == 0) return ImmutableList<Parameter>.Empty;
            // Names are indexed by position, so each record's ApplicationGroupIndex maps straight
            // to its application name; for example, index 1 picks the second group's name.
            var applicationNames = parameters.ApplicationGroups.Select(a => a.Name).ToArray();
            // Capacity is the total record count over all chosen regions.
            var parameterList = new List<Parameter>(regions.Sum(r => r.RecordCount));
            foreach (var region in regions)
            {
                parameterList.AddRange(dataReader.ScrollRecords(Format.Protobuf.Parameter.Parser, parameters.ParameterBlocks, region)
                                                 .Select(p => new FastConfigParameter(applicationNames[p.ApplicationGroupIndex], p)));
            }

            return parameterList.AsReadOnly();
        }

        /// <summary>
        /// Single lookup through the identifier index and filter. It returns null when the section
        /// is absent or no record has that identifier.
        /// </summary>
        public override Parameter FindParameterByIdentifier(string identifier)
        {
            if (identifier == null) throw new ArgumentNullException(nameof(identifier));
            var parameters = layout.Parameters;
            if (parameters == null) return null;
            var p = dataReader.LookupRecord(Format.Protobuf.Parameter.Parser,
                identifier, parameters.ParameterBlocks,
                parameters.IdentifierIndex, parameters.IdentifierFilter);
            return p == null ? null
                : new FastConfigParameter(parameters.ApplicationGroups[p.ApplicationGroupIndex].Name, p);
        }

        /// <summary>
        /// Looks up many identifiers in one reader call and returns each matching parameter once.
        /// </summary>
        public override IReadOnlyCollection<Parameter> FindParametersByIdentifiers(IEnumerable<string> identifiers)
        {
            if (identifiers == null) throw new ArgumentNullException(nameof(identifiers));
            var identifierList = new List<string>();
            // Duplicates are removed before the lookup. A null entry throws ArgumentNullException,
            // and this check runs even when the configuration has no parameter section.
            foreach (var i in identifiers.Distinct())
            {
                identifierList.Add(i ?? throw new ArgumentNullException(nameof(identifiers)));
            }
            var parameters = layout.Parameters;
            if (parameters == null) return ImmutableList<Parameter>.Empty;
            var applicationNames = parameters.ApplicationGroups.Select(a => a.Name).ToArray();
            // LookupRecords yields one sequence per key. These are flattened, and records found
            // under more than one key are dropped by the record comparer before wrapping.
            return dataReader
                .LookupRecords(Format.Protobuf.Parameter.Parser, identifierList,
                                   parameters.ParameterBlocks,
                                   parameters.IdentifierIndex, parameters.IdentifierFilter)
                .SelectMany(p => p)
                .Distinct(FastConfigEqualityComparers.Parameter)
                .Select(p => new FastConfigParameter(applicationNames[p.ApplicationGroupIndex], p))
                .ToList().AsReadOnly();
        }

        /// <summary>
        /// Lists identifiers from the identifier index's keys without reading any parameter record.
        /// </summary>
        public override IReadOnlyCollection<string> GetParameterIdentifiers()
        {
            var parameters = layout.Parameters;
            if (parameters == null) return ImmutableList<string>.Empty;
            return GetIndexKeys(parameters.IdentifierIndex).ToList().AsReadOnly();
        }

        /// <summary>
        /// Names need not be unique, so the lookup returns all matches, deduplicated on the raw
        /// records.
        /// </summary>
        public override IReadOnlyCollection<Parameter> FindParametersByName(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            var parameters = layout.Parameters;
            if (parameters == null) return ImmutableList<Parameter>.Empty;
            var applicationNames = parameters.ApplicationGroups.Select(a => a.Name).ToArray();
            return dataReader
                .LookupRecords(Format.Protobuf.Parameter.Parser, name,
                                   parameters.ParameterBlocks,
                                   parameters.NameIndex, parameters.NameFilter)
                .Distinct(FastConfigEqualityComparers.Parameter)
                .Select(p => new FastConfigParameter(applicationNames[p.ApplicationGroupIndex], p))
                .ToList().AsReadOnly();
        }

        /// <summary>
        /// Same as the identifier batch lookup, but against the name index and filter.
        /// </summary>
        public override IReadOnlyCollection<Parameter> FindParametersByNames(IEnumerable<string> names)
        {
            if (names == null) throw new ArgumentNullException(nameof(names));
            var nameList = new List<string>();
            foreach (var i in names.Distinct())
            {
                nameList.Add(i ?? throw new ArgumentNullException(nameof(names)));
            }
            var parameters = layout.Parameters;
            if (parameters == null) return ImmutableHashSet.Create(EqualityComparers.Parameter);
            var applicationNames = parameters.ApplicationGroups.Select(a => a.Name).ToArray();
            return dataReader
                .LookupRecords(Format.Protobuf.Parameter.Parser, nameList,
                               parameters.ParameterBlocks,
                               parameters.NameIndex, parameters.NameFilter)
                .SelectMany(ps => ps)
                .Distinct(FastConfigEqualityComparers.Parameter)
                .Select(p => new FastConfigParameter(applicationNames[p.ApplicationGroupIndex], p))
                .ToList().AsReadOnly();
        }

        /// <summary>
        /// Keys of the name index, read without touching parameter records.
        /// </summary>
        public override IReadOnlyCollection<string> GetParameterNames()
        {
            var parameters = layout.Parameters;
            if (parameters == null) return ImmutableList<string>.Empty;
            return GetIndexKeys(parameters.NameIndex).ToList().AsReadOnly();
        }

        #endregion

        #region Channels

        /// <summary>
        /// False when there is no channel section.
        /// </summary>
        public override bool HasChannels => layout.Channels?.ChannelCount > 0;

        /// <summary>
        /// The range spans FirstChannelId to FirstChannelId plus the ref table size minus one; for
        /// example, a first id of 100 and 3 refs give 100 to 102. It is null without a channel
        /// section, and lazyAppChannels returns no channels in that case.
        /// </summary>
        public override ChannelIdRange? ChannelIdRange
        {
            get
            {
                var channels = layout.Channels;
                if (channels == null) return null;
                return new ChannelIdRange(channels.FirstChannelId, (uint)(channels.FirstChannelId + channels.ChannelRefs.BlockNumbers.Count - 1));
            }
        }

        /// <summary>
        /// Returns null for ids outside the ref table window. It reuses the preloaded array
        /// when there is one. Otherwise it reads a single record through the ref table.
        /// </summary>
        public override Channel FindChannelById(uint id)
        {
            var channels = layout.Channels;
            if (channels == null) return null;
            uint firstChannelId = channels.FirstChannelId;
            // This bound uses the size of the ref table, as ChannelIdRange does.
            if (id < firstChannelId || id >= firstChannelId + channels.ChannelRefs.BlockNumbers.Count) return null;
            // Offset into both the ref table and the preloaded array; for example, id 102 with
            // first id 100 gives index 2.
            int channelIndex = (int)(id - firstChannelId);
            // A loaded array answers directly, returning null for a slot with no channel.
            if (lazyChannelsById.IsValueCreated) return lazyChannelsById.Value[channelIndex];
            // Otherwise the ref table's parallel block number and offset lists locate one record,
            // which is read alone.
            RecordRef channelRef = new RecordRef
            {
                BlockNumber = channels.ChannelRefs.BlockNumbers[channelIndex],
                UncompressedOffset = channels.ChannelRefs.UncompressedOffsets[channelIndex]
            };
            return new FastConfigChannel(dataReader.GetRecord(Format.Protobuf.Channel.Parser, channels.ChannelBlocks, channelRef));
        }

        /// <summary>
        /// Returns the found channels keyed by id. Ids outside the ref table window are left out
        /// rather than reported.
        /// </summary>
        public override IReadOnlyDictionary<uint, Channel> FindChannelsByIds(IEnumerable<uint> ids)
        {
            var channels = layout.Channels;
            if (channels == null) return ImmutableDictionary<uint, Channel>.Empty;
            var firstChannelId = channels.FirstChannelId;
            // Inclusive upper bound, matching the ChannelIdRange maximum.
            var lastChannelId = channels.FirstChannelId + channels.ChannelRefs.BlockNumbers.Count - 1;
            // With the array loaded, lookups are array reads, and a repeated id simply rewrites
            // the same key.
            if (lazyChannelsById.IsValueCreated)
            {
                // The ids are materialised once, so the dictionary can be sized and the sequence
                // is enumerated only once.
                var idList = ids.ToList();
                var channelArray = lazyChannelsById.Value;
                var dict = new Dictionary<uint, Channel>(idList.Count);
                foreach(var id in idList)
                    if (id >= firstChannelId && id <= lastChannelId)
                        dict[id] = channelArray[id - firstChannelId];
                return new ReadOnlyDictionary<uint, Channel>(dict);
            }
            // Otherwise the refs of the wanted channels are gathered and fetched together in one
            // reader call.
            var allRefs = channels.ChannelRefs.BlockNumbers;
            var allOffsets = channels.ChannelRefs.UncompressedOffsets;
            var channelRefs = new RecordRefs();
            // Distinct keeps the gathered refs free of repeats.
            foreach (uint id in ids.Distinct())
            {
                if (id >= firstChannelId && id <= lastChannelId)
                {
                    var idIndex = (int) (id - firstChannelId);
                    int blockNum = allRefs[idIndex], uncompressedOffset = allOffsets[idIndex];
                    // A negative block number marks an id inside the window that has no channel
                    // record.
                    if (blockNum < 0)
                        // This can happen with ids where there was a hole in the map.
                        throw new ArgumentException($"Cannot resolve channel id: {id} (hits a channel index gap)");
                    channelRefs.BlockNumbers.Add(blockNum);
                    channelRefs.UncompressedOffsets.Add(uncompressedOffset);
                }
            }

            // Keys come from each fetched record's own Id, not from the requested ids.
            var dictFromOffsets = new Dictionary<uint, Channel>(channelRefs.BlockNumbers.Count);
            foreach(var channel in dataReader.GetRecords(Format.Protobuf.Channel.Parser, channels.ChannelBlocks, channelRefs))
                dictFromOffsets[channel.Id] = new FastConfigChannel(channel);
            return new ReadOnlyDictionary<uint, Channel>(dictFromOffsets);
        }

        public override IReadOnlyCollection<Channel> GetChannels() => lazyChannels.Value;

        /// <summary>
        /// Reads every channel record in the channel blocks and places each one by id.
        /// </summary>
        private Channel[] FetchChannelsById()
        {
            var channels = layout.Channels;
            if (channels == null) return new Channel[0];
            uint firstChannelId = channels.FirstChannelId;
            // Sized from the ref table, so an id without a record leaves a null slot; for example,
            // first id 100 with records for 100 and 102 leaves slot 1 null.
            var array = new Channel[channels.ChannelRefs.BlockNumbers.Count];
            foreach (var channel in dataReader.GetRecords(Format.Protobuf.Channel.Parser, channels.ChannelBlocks))
                array[channel.Id - firstChannelId] = new FastConfigChannel(channel);
            return array;
        }

        /// <summary>
        /// Builds the public list from the array, skipping null slots so gaps in the id range don't
        /// appear as entries.
        /// </summary>
        private IReadOnlyCollection<Channel> FetchChannels()
        {
            var array = lazyChannelsById.Value;
            // An empty array needs no filtering and is wrapped as is.
            if (array.Length == 0) return new ReadOnlyCollection<Channel>(array);
            var list = new List<Channel>(array.Length);
            for (var i = 0; i < array.Length; ++i)
            {
                var channel = array[i];
                if (channel != null)
                    list.Add(channel);
            }
            return list.AsReadOnly();
        }

        #endregion

        #region Conversions

        /// <summary>
        /// False when the conversion section is missing.
        /// </summary>
        public override bool HasConversions => layout.Conversions?.ConversionCount > 0;

        public override IReadOnlyCollection<Conversion> GetConversions() => lazyConversions.Value;

        /// <summary>
        /// Reads every conversion record from the conversion blocks, and FastConfigConversion.Of
        /// wraps each with its application's name.
        /// </summary>
        private IReadOnlyCollection<Conversion> FetchConversions()
        {
            var defs = layout.Conversions;
            if (defs == null) return ImmutableList<Conversion>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return dataReader.GetRecords(Format.Protobuf.Conversion.Parser, defs.ConversionBlocks)
                             .Select(c => FastConfigConversion.Of(applicationNames[c.ApplicationGroupIndex], c)).ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<RationalConversion> GetRationalConversions() => lazyRationalConversions.Value;

        /// <summary>
        /// Rational conversions only, taken either from the loaded full list or from each
        /// application group's Rational region.
        /// </summary>
        private IReadOnlyCollection<RationalConversion> FetchRationalConversions()
        {
            // Filtering the loaded list by type avoids another read of the blocks.
            if (lazyConversions.IsValueCreated)
                return lazyConversions.Value.OfType<RationalConversion>().ToList().AsReadOnly();
            var defs = layout.Conversions;
            if (defs == null) return ImmutableList<RationalConversion>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            // Only groups with a Rational region contribute, and each region is read from its
            // record ref for its record count.
            return defs.ApplicationGroups
                       .Select(a => a.Rational)
                       .Where(r => r != null)
                       .SelectMany(r =>
                       {
                           return dataReader.ScrollRecords(Format.Protobuf.Conversion.Parser, defs.ConversionBlocks, r.RecordRef, r.RecordCount);
                       })
                       .Select(c => new FastConfigRationalConversion(applicationNames[c.ApplicationGroupIndex], c))
                       .ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<TableConversion> GetTableConversions() => lazyTableConversions.Value;

        /// <summary>
        /// Same as the rational case, using each group's Table region.
        /// </summary>
        private IReadOnlyCollection<TableConversion> FetchTableConversions()
        {
            if (lazyConversions.IsValueCreated)
                return lazyConversions.Value.OfType<TableConversion>().ToList().AsReadOnly();
            var defs = layout.Conversions;
            if (defs == null) return ImmutableList<TableConversion>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return defs.ApplicationGroups
                       .Select(a => a.Table)
                       .Where(r => r != null)
                       .SelectMany(r => dataReader.ScrollRecords(Format.Protobuf.Conversion.Parser, defs.ConversionBlocks, r.RecordRef, r.RecordCount))
                       .Select(c => new FastConfigTableConversion(applicationNames[c.ApplicationGroupIndex], c))
                       .ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<TextConversion> GetTextConversions() => lazyTextConversions.Value;

        /// <summary>
        /// Same pattern, using each group's Text region.
        /// </summary>
        private IReadOnlyCollection<TextConversion> FetchTextConversions()
        {
            if (lazyConversions.IsValueCreated)
                return lazyConversions.Value.OfType<TextConversion>().ToList().AsReadOnly();
            var defs = layout.Conversions;
            if (defs == null) return ImmutableList<TextConversion>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return defs.ApplicationGroups
                       .Select(a => a.Text)
                       .Where(r => r != null)
                       .SelectMany(r =>
                       {
                           return dataReader.ScrollRecords(Format.Protobuf.Conversion.Parser, defs.ConversionBlocks, r.RecordRef, r.RecordCount);
                       })
                       .Select(c => new FastConfigTextConversion(applicationNames[c.ApplicationGroupIndex], c))
                       .ToList().AsReadOnly();
        }

        public override IReadOnlyCollection<FormulaConversion> GetFormulaConversions() => lazyFormulaConversions.Value;

        /// <summary>
        /// Same pattern, using each group's Formula region.
        /// </summary>
        private IReadOnlyCollection<FormulaConversion> FetchFormulaConversions()
        {
            if (lazyConversions.IsValueCreated)
                return lazyConversions.Value.OfType<FormulaConversion>().ToList().AsReadOnly();
            var defs = layout.Conversions;
            if (defs == null) return ImmutableList<FormulaConversion>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return defs.ApplicationGroups
                       .Select(a => a.Formula)
                       .Where(r => r != null)
                       .SelectMany(r =>
                       {
                           return dataReader.ScrollRecords(Format.Protobuf.Conversion.Parser, defs.ConversionBlocks, r.RecordRef, r.RecordCount);
                       })
                       .Select(c => new FastConfigFormulaConversion(applicationNames[c.ApplicationGroupIndex], c))
                       .ToList().AsReadOnly();
        }

        /// <summary>
        /// Lookup through the conversion name index and filter. It returns null if the section is
        /// missing or the name is unknown.
        /// </summary>
        public override Conversion FindConversionByName(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            var defs = layout.Conversions;
            if (defs == null) return null;
            var c = dataReader.LookupRecord(Format.Protobuf.Conversion.Parser,
                name, defs.ConversionBlocks, defs.NameIndex, defs.NameFilter);
            return c == null ? null
                : FastConfigConversion.Of(defs.ApplicationGroups[c.ApplicationGroupIndex].Name, c);
        }

        /// <summary>
        /// Batch name lookup. Duplicate names are removed first and any null name throws, and
        /// matches are deduplicated after wrapping, using the conversion comparer.
        /// </summary>
        public override IReadOnlyCollection<Conversion> FindConversionsByNames(IEnumerable<string> names)
        {
            if (names == null) throw new ArgumentNullException(nameof(names));
            var nameList = new List<string>();
            foreach (var i in names.Distinct())
            {
                nameList.Add(i ?? throw new ArgumentNullException(nameof(names)));
            }
            var defs = layout.Conversions;
            if (defs == null) return ImmutableList<Conversion>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return dataReader
                .LookupRecords(Format.Protobuf.Conversion.Parser, nameList,
                               defs.ConversionBlocks,
                               defs.NameIndex, defs.NameFilter)
                .SelectMany(cs => cs.Select(c => FastConfigConversion.Of(applicationNames[c.ApplicationGroupIndex], c)))
                .Distinct(EqualityComparers.Conversion)
                .ToList().AsReadOnly();
        }

        /// <summary>
        /// Names come straight from the name index keys.
        /// </summary>
        public override IReadOnlyCollection<string> GetConversionNames()
        {
            var defs = layout.Conversions;
            if (defs == null) return ImmutableList<string>.Empty;
            return GetIndexKeys(defs.NameIndex).ToList().AsReadOnly();
        }

        #endregion

        #region Error Definitions

        /// <summary>
        /// False when there is no error definition section.
        /// </summary>
        public override bool HasErrorDefinitions => layout.ErrorDefinitions?.ErrorDefinitionCount > 0;

        public override IReadOnlyCollection<ErrorDefinition> GetErrorDefinitions() => lazyErrorDefinitions.Value;

        /// <summary>
        /// Reads every error definition record and wraps each with its application's name.
        /// </summary>
        private IReadOnlyCollection<ErrorDefinition> FetchErrorDefinitions()
        {
            var defs = layout.ErrorDefinitions;
            if (defs == null) return ImmutableList<ErrorDefinition>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return dataReader.GetRecords(Format.Protobuf.ErrorDefinition.Parser, defs.ErrorDefinitionBlocks)
                             .Select(e => new FastConfigErrorDefinition(applicationNames[e.ApplicationGroupIndex], e)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Several error definitions may share a parameter identifier, so all matches are returned,
        /// deduplicated after wrapping.
        /// </summary>
        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByParameterIdentifier(string parameterIdentifier)
        {
            if (parameterIdentifier == null) throw new ArgumentNullException(nameof(parameterIdentifier));
            var defs = layout.ErrorDefinitions;
            if (defs == null) return ImmutableList<ErrorDefinition>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return dataReader
                .LookupRecords(Format.Protobuf.ErrorDefinition.Parser, parameterIdentifier,
                                   defs.ErrorDefinitionBlocks,
                                   defs.ParameterIdentifierIndex, defs.ParameterIdentifierFilter)
                .Select(e => new FastConfigErrorDefinition(applicationNames[e.ApplicationGroupIndex], e))
                .Distinct(EqualityComparers.ErrorDefinition)
                .ToList().AsReadOnly();
        }

        /// <summary>
        /// Batch form of the parameter identifier lookup. Input duplicates are removed, a null
        /// entry throws, and results found under several identifiers appear once.
        /// </summary>
        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByParameterIdentifiers(IEnumerable<string> parameterIdentifiers)
        {
            if (parameterIdentifiers == null) throw new ArgumentNullException(nameof(parameterIdentifiers));
            var parameterIdentifierList = new List<string>();
            foreach (var i in parameterIdentifiers.Distinct())
            {
                parameterIdentifierList.Add(i ?? throw new ArgumentNullException(nameof(parameterIdentifiers)));
            }
            var defs = layout.ErrorDefinitions;
            if (defs == null) return ImmutableList<ErrorDefinition>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return dataReader
                .LookupRecords(Format.Protobuf.ErrorDefinition.Parser, parameterIdentifierList,
                                   defs.ErrorDefinitionBlocks,
                                   defs.ParameterIdentifierIndex, defs.ParameterIdentifierFilter)
                .SelectMany(es => es.Select(e => new FastConfigErrorDefinition(applicationNames[e.ApplicationGroupIndex], e)))
                .Distinct(EqualityComparers.ErrorDefinition)
                .ToList().AsReadOnly();
        }

        /// <summary>
        /// Keys of the parameter identifier index.
        /// </summary>
        public override IReadOnlyCollection<string> GetErrorDefinitionParameterIdentifiers()
        {
            var defs = layout.ErrorDefinitions;
            if (defs == null) return ImmutableList<string>.Empty;
            return GetIndexKeys(defs.ParameterIdentifierIndex).ToList().AsReadOnly();
        }

        /// <summary>
        /// Returns the single record the name index gives, or null.
        /// </summary>
        public override ErrorDefinition FindErrorDefinitionByName(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            var defs = layout.ErrorDefinitions;
            if (defs == null) return null;
            var e = dataReader.LookupRecord(Format.Protobuf.ErrorDefinition.Parser,
                name, defs.ErrorDefinitionBlocks, defs.NameIndex, defs.NameFilter);
            return e == null ? null
                : new FastConfigErrorDefinition(defs.ApplicationGroups[e.ApplicationGroupIndex].Name, e);
        }

        /// <summary>
        /// Returns every error definition found under the name, with no deduplication step.
        /// </summary>
        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByName(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            var defs = layout.ErrorDefinitions;
            if (defs == null) return ImmutableList<ErrorDefinition>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return dataReader
                .LookupRecords(Format.Protobuf.ErrorDefinition.Parser, name,
                                   defs.ErrorDefinitionBlocks,
                                   defs.NameIndex, defs.NameFilter)
                .Select(e => new FastConfigErrorDefinition(applicationNames[e.ApplicationGroupIndex], e))
                .ToList().AsReadOnly();
        }

        /// <summary>
        /// Batch name lookup with input deduplication, a null check and result deduplication, as
        /// for parameter identifiers.
        /// </summary>
        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByNames(IEnumerable<string> names)
        {
            if (names == null) throw new ArgumentNullException(nameof(names));
            var nameList = new List<string>();
            foreach (var i in names.Distinct())
            {
                nameList.Add(i ?? throw new ArgumentNullException(nameof(names)));
            }
            var defs = layout.ErrorDefinitions;
            if (defs == null) return ImmutableList<ErrorDefinition>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return dataReader
                .LookupRecords(Format.Protobuf.ErrorDefinition.Parser, nameList,
                               defs.ErrorDefinitionBlocks,
                               defs.NameIndex, defs.NameFilter)
                .SelectMany(es => es.Select(e => new FastConfigErrorDefinition(applicationNames[e.ApplicationGroupIndex], e)))
                .Distinct(EqualityComparers.ErrorDefinition)
                .ToList().AsReadOnly();
        }

        /// <summary>
        /// All error definitions in one group, found through the group index and filter, with no
        /// deduplication step.
        /// </summary>
        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByGroup(string group)
        {
            if (group == null) throw new ArgumentNullException(nameof(group));
            var defs = layout.ErrorDefinitions;
            if (defs == null) return ImmutableList<ErrorDefinition>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return dataReader
                .LookupRecords(Format.Protobuf.ErrorDefinition.Parser, group,
                                   defs.ErrorDefinitionBlocks,
                                   defs.GroupIndex, defs.GroupFilter)
                .Select(e => new FastConfigErrorDefinition(applicationNames[e.ApplicationGroupIndex], e))
                .ToList().AsReadOnly();
        }

        /// <summary>
        /// Batch group lookup.
        /// </summary>
        public override IReadOnlyCollection<ErrorDefinition> FindErrorDefinitionsByGroups(IEnumerable<string> groups)
        {
            if (groups == null) throw new ArgumentNullException(nameof(groups));
            // Materialised once, and any null group throws before the section is checked. Repeated
            // groups are not removed from the keys, but repeated results are removed by the
            // comparer below.
            var groupList = groups.ToList();
            if (groupList.Any(i => i == null))
            {
                throw new ArgumentNullException(nameof(groups));
            }
            var defs = layout.ErrorDefinitions;
            if (defs == null) return ImmutableList<ErrorDefinition>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return dataReader
                .LookupRecords(Format.Protobuf.ErrorDefinition.Parser, groupList,
                               defs.ErrorDefinitionBlocks,
                               defs.GroupIndex, defs.GroupFilter)
                .SelectMany(es => es.Select(e => new FastConfigErrorDefinition(applicationNames[e.ApplicationGroupIndex], e)))
                .Distinct(EqualityComparers.ErrorDefinition)
                .ToList().AsReadOnly();
        }

        /// <summary>
        /// Keys of the name index.
        /// </summary>
        public override IReadOnlyCollection<string> GetErrorDefinitionNames()
        {
            var defs = layout.ErrorDefinitions;
            if (defs == null) return ImmutableList<string>.Empty;
            return GetIndexKeys(defs.NameIndex).ToList().AsReadOnly();
        }

        /// <summary>
        /// Keys of the group index.
        /// </summary>
        public override IReadOnlyCollection<string> GetErrorDefinitionGroups()
        {
            var defs = layout.ErrorDefinitions;
            if (defs == null) return ImmutableList<string>.Empty;
            return GetIndexKeys(defs.GroupIndex).ToList().AsReadOnly();
        }

        #endregion

        #region Event Definitions

        /// <summary>
        /// False when there is no event definition section.
        /// </summary>
        public override bool HasEventDefinitions => layout.EventDefinitions?.EventDefinitionCount > 0;

        public override IReadOnlyCollection<EventDefinition> GetEventDefinitions() => lazyEventDefinitions.Value;

        /// <summary>
        /// Reads every event definition record and wraps each with its application's name.
        /// </summary>
        private IReadOnlyCollection<EventDefinition> FetchEventDefinitions()
        {
            var defs = layout.EventDefinitions;
            if (defs == null) return ImmutableList<EventDefinition>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return dataReader.GetRecords(Format.Protobuf.EventDefinition.Parser, defs.EventDefinitionBlocks)
                             .Select(e => new FastConfigEventDefinition(applicationNames[e.ApplicationGroupIndex], e)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Looks up by id through the hex id index.
        /// </summary>
        public override EventDefinition FindEventDefinitionById(int id)
        {
            var defs = layout.EventDefinitions;
            if (defs == null) return null;
            // The key is uppercase hexadecimal padded to at least four digits; for example, id 26
            // becomes 001A and id 70000 becomes 11170.
            var hexId = id.ToString("X4");
            var e = dataReader.LookupRecord(Format.Protobuf.EventDefinition.Parser,
                hexId, defs.EventDefinitionBlocks, defs.HexIdIndex, defs.HexIdFilter);
            return e == null ? null
                : new FastConfigEventDefinition(defs.ApplicationGroups[e.ApplicationGroupIndex].Name, e);
        }

        /// <summary>
        /// Batch id lookup. The ints cannot be null, so only the sequence itself is checked, and
        /// repeated ids are not removed before the lookup.
        /// </summary>
        public override IReadOnlyCollection<EventDefinition> FindEventDefinitionsByIds(IEnumerable<int> ids)
        {
            if (ids == null) throw new ArgumentNullException(nameof(ids));
            var defs = layout.EventDefinitions;
            if (defs == null) return ImmutableList<EventDefinition>.Empty;
            // Each id is formatted exactly as in FindEventDefinitionById, so it matches the index
            // keys.
            var idList = ids.Select(id => id.ToString("X4")).ToList();
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return dataReader
                .LookupRecords(Format.Protobuf.EventDefinition.Parser, idList,
                               defs.EventDefinitionBlocks,
                               defs.HexIdIndex, defs.HexIdFilter)
                .SelectMany(es => es.Select(e => new FastConfigEventDefinition(applicationNames[e.ApplicationGroupIndex], e)))
                .Distinct(EqualityComparers.EventDefinition)
                .ToList().AsReadOnly();
        }

        /// <summary>
        /// Reverses the X4 formatting by parsing each hex id index key as hexadecimal; for example,
        /// 001A gives 26.
        /// </summary>
        public override IReadOnlyCollection<int> GetEventDefinitionIds()
        {
            var defs = layout.EventDefinitions;
            return defs == null ? ImmutableList<int>.Empty
                : GetIndexKeys(defs.HexIdIndex).Select(hexId => int.Parse(hexId, System.Globalization.NumberStyles.HexNumber))
                    .ToList().AsReadOnly();
        }
        /// <summary>
        /// Looks up one event definition by its id code through the id code index.
        /// </summary>
        public override EventDefinition FindEventDefinitionByIdCode(string idCode)
        {
            if (idCode == null) throw new ArgumentNullException(nameof(idCode));
            var defs = layout.EventDefinitions;
            if (defs == null) return null;
            var e = dataReader.LookupRecord(Format.Protobuf.EventDefinition.Parser,
                idCode, defs.EventDefinitionBlocks, defs.IdCodeIndex, defs.IdCodeFilter);
            return e == null ? null
                : new FastConfigEventDefinition(defs.ApplicationGroups[e.ApplicationGroupIndex].Name, e);
        }

        /// <summary>
        /// Batch id code lookup, where any null code throws before the section is checked.
        /// </summary>
        public override IReadOnlyCollection<EventDefinition> FindEventDefinitionsByIdCodes(IEnumerable<string> idCodes)
        {
            if (idCodes == null) throw new ArgumentNullException(nameof(idCodes));
            var idCodeList = idCodes.ToList();
            if (idCodeList.Any(i => i == null))
            {
                throw new ArgumentNullException(nameof(idCodes));
            }
            var defs = layout.EventDefinitions;
            if (defs == null) return ImmutableList<EventDefinition>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return dataReader
                .LookupRecords(Format.Protobuf.EventDefinition.Parser, idCodeList,
                               defs.EventDefinitionBlocks,
                               defs.IdCodeIndex, defs.IdCodeFilter)
                .SelectMany(es => es.Select(e => new FastConfigEventDefinition(applicationNames[e.ApplicationGroupIndex], e)))
                .Distinct(EqualityComparers.EventDefinition)
                .ToList().AsReadOnly();
        }

        /// <summary>
        /// Keys of the id code index.
        /// </summary>
        public override IReadOnlyCollection<string> GetEventDefinitionIdCodes()
        {
            var defs = layout.EventDefinitions;
            return defs == null ? ImmutableList<string>.Empty
                : GetIndexKeys(defs.IdCodeIndex).ToList().AsReadOnly();
        }

        /// <summary>
        /// Builds the qualified key as the X4 id, a colon, then the group; for example, group G and
        /// id 26 give 001A:G.
        /// </summary>
        public override EventDefinition FindEventDefinitionByQualifiedId(string group, int id)
        {
            if (group == null) throw new ArgumentNullException(nameof(group));
            var qualifiedId = id.ToString("X4") + ":" + group;
            var defs = layout.EventDefinitions;
            if (defs == null) return null;
            var e = dataReader.LookupRecord(Format.Protobuf.EventDefinition.Parser,
                qualifiedId, defs.EventDefinitionBlocks, defs.QualifiedIdIndex, defs.QualifiedIdFilter);
            return e == null ? null
                : new FastConfigEventDefinition(defs.ApplicationGroups[e.ApplicationGroupIndex].Name, e);
        }

        /// <summary>
        /// Converts each pair to the same qualified key form, throwing on a null group. Pairs are
        /// not deduplicated before the lookup.
        /// </summary>
        public override IReadOnlyCollection<EventDefinition> FindEventDefinitionsByQualifiedIds(IEnumerable<Tuple<string, int>> qualifiedIds)
        {
            if (qualifiedIds == null) throw new ArgumentNullException(nameof(qualifiedIds));
            var qualifiedIdList = new List<string>();
            foreach (var pair in qualifiedIds)
            {
                if (pair.Item1 == null) throw new ArgumentNullException(nameof(qualifiedIds));
                qualifiedIdList.Add(pair.Item2.ToString("X4") + ":" + pair.Item1);
            }
            var defs = layout.EventDefinitions;
            if (defs == null) return ImmutableList<EventDefinition>.Empty;
            var applicationNames = defs.ApplicationGroups.Select(a => a.Name).ToArray();
            return dataReader
                .LookupRecords(Format.Protobuf.EventDefinition.Parser, qualifiedIdList,
                               defs.EventDefinitionBlocks,
                               defs.QualifiedIdIndex, defs.QualifiedIdFilter)
                .SelectMany(es => es.Select(e => new FastConfigEventDefinition(applicationNames[e.ApplicationGroupIndex], e)))
                .Distinct(EqualityComparers.EventDefinition)
                .ToList().AsReadOnly();
        }


        /// <summary>
        /// Groups all event definitions by application name and lists each application's distinct
        /// ids. This loads the whole event definition cache rather than reading the qualified id
        /// index.
        /// </summary>
        public override IReadOnlyDictionary<string, IReadOnlyCollection<int>> GetEventDefinitionQualifiedIds()
        {
            var defs = layout.EventDefinitions;
            return defs == null ? ImmutableDictionary<string, IReadOnlyCollection<int>>.Empty
                : new ReadOnlyDictionary<string, IReadOnlyCollection<int>>(
                  GetEventDefinitions()
                        .GroupBy(e => e.ApplicationName)
                        .ToDictionary(g => g.Key, g => (IReadOnlyCollection<int>) g.Select(e => e.Id).Distinct().ToList().AsReadOnly()));
        }

        #endregion

        #region Apb Parameter Groups

        /// <summary>
        /// Reads every block of the list in turn and yields each record with its position, giving
        /// the same ref form as ScrollRecordsByRefs.
        /// </summary>
        private IEnumerable<(T,RecordRef)> FetchRecordsWithRefs<T>(
            MessageParser<T> parser, BlockList blockList) where T:IMessage<T>
        {
            // Block numbers count the blocks in the order GetBlocks yields them, starting at zero.
            int blockNumber = 0;
            foreach(var block in dataReader.GetBlocks(blockList))
            {
                // A fresh parser for each block, reading from its start.
                FastConfigRecordParser<T> recordParser = parser.OfBlock(block);
                while(true)
                {
                    int uncompressedOffset = 0;
                    T record = recordParser.ReadRecord(out uncompressedOffset);
                    // Null marks the end of the current block.
                    if (record == null) break;
                    yield return (record, new RecordRef
                    {
                        BlockNumber = blockNumber,
                        UncompressedOffset = uncompressedOffset
                    });
                }
                // Advanced only after the block is drained, so every record of a block carries the
                // same number.
                ++blockNumber;
            }
        }

        /// <summary>
        /// Loads every raw parameter group keyed by position. An absent parameter section gives an
        /// empty table.
        /// </summary>
        private IDictionary<RecordRef, Format.Protobuf.ParameterGroup> FetchApbParameterGroupsByRef()
        {
            var parameters = layout.Parameters;
            if (parameters == null) return ImmutableDictionary<RecordRef, Format.Protobuf.ParameterGroup>.Empty;
            // Sized by the layout's group count.
            var parameterGroupsByRef = new Dictionary<RecordRef, Format.Protobuf.ParameterGroup>(parameters.GroupCount);
            foreach (var parameterGroupAndRef in FetchRecordsWithRefs(
                Format.Protobuf.ParameterGroup.Parser, parameters.GroupBlocks))
            {
                var parameterGroup = parameterGroupAndRef.Item1;
                var recordRef = parameterGroupAndRef.Item2;
                parameterGroupsByRef[recordRef] = parameterGroup;
            }
            return parameterGroupsByRef;
        }

        #endregion

        #region Protobuf Eager Fetch

        /// <summary>
        /// Loads every parameter keyed by position and wrapped with its application name. This is
        /// the global table that each application's parameter lookup reuses once it is loaded.
        /// </summary>
        private IDictionary<RecordRef, Parameter> FetchParametersByRef()
        {
            var parameters = layout.Parameters;
            if (parameters == null) return ImmutableDictionary<RecordRef, Parameter>.Empty;
            var applicationNames = parameters.ApplicationGroups.Select(a => a.Name).ToArray();
            var parametersByRef = new Dictionary<RecordRef, Parameter>(parameters.ParameterCount);
            foreach (var parameterAndRef in FetchRecordsWithRefs(
                Format.Protobuf.Parameter.Parser, parameters.ParameterBlocks))
            {
                var protoParameter = parameterAndRef.Item1;
                var recordRef = parameterAndRef.Item2;
                parametersByRef[recordRef] = new FastConfigParameter(applicationNames[protoParameter.ApplicationGroupIndex], protoParameter);
            }
            return parametersByRef;
        }

        /// <summary>
        /// The flat list is the table's values, so reading it forces the whole parameter table.
        /// </summary>
        private IReadOnlyCollection<Parameter> FetchParameters() => lazyParametersByRef.Value.Values.ToList().AsReadOnly();

        #endregion
    }
}
