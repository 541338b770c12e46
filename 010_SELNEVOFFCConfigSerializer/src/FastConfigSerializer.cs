/*
 * Serializes a configuration into the FFC format through a small fluent builder. Serialize checks
 * its arguments and returns a builder, the optional With/SourceChannels calls store settings in
 * fields, and ToStream does all the writing. ToStream writes each section's records into block
 * lists, then that section's indexes and bloom filters, turning the writer's encryption on or off
 * between sections. It then builds the FFCLayout header from the section layouts, the applications
 * and the metadata flags, registers identity references and commits, with or without a signature.
 * Each record's RecordRef is stored on its Ser* wrapper as it is written, so records must be
 * written before anything that reads those refs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELNEVO.Configuration;
using SELNEVO.FFC.ConfigSerializer.Ser;
using SELNEVO.FFC.Configuration.Format;
using SELNEVO.FFC.Configuration.Format.Protobuf;
using SELNEVO.FFC.Protobuf;
using Google.Protobuf;
using Application = SELNEVO.FFC.Configuration.Format.Protobuf.Application;

namespace SELNEVO.FFC.ConfigSerializer
{
    /// <summary>
    ///
    /// Serializes a configuration locator and corresponding configuration to FFC format.
    ///
    /// Example usage:
    ///
    /// using (var stream = ...new FileStream(...)...)
    /// {
    ///     FastConfigSerializer
    ///         .Serialize(configuration, "OMDConfiguration", "0.123.4.5")
    ///         .ToStream(stream);
    /// }
    ///
    /// </summary>
    public sealed class FastConfigSerializer
    {
        /// <summary>
        /// Format version written into the header metadata by ToStream, next to the flags.
        /// </summary>
        private static readonly int MajorVersion = 1;
        private static readonly int MinorVersion = 0;

        /// <summary>
        /// Block size targets. Produced blocks hovers near these but may differ (are likely less) as serialisers
        /// produce a block and check estimated size about to be exceeded...guarantees a slight underestimation.
        /// </summary>
        private const int GroupBlockSize           =  4000;
        /// <summary>
        /// Each section passes its own target to StartRecordsBlockList. Source channel mappings use
        /// ChannelsBlockSize * 4, which is 16000.
        /// </summary>
        private const int ParametersBlockSize      =  4000;
        private const int ChannelsBlockSize        =  4000;
        private const int ConversionsBlockSize     =  4000;
        private const int ErrorDefinitionsBlockSize=  4000;
        private const int EventDefinitionsBlockSize=  4000;

        /// <summary>
        /// Dictate segmentation of indexes (number of blocks for the index data).
        /// </summary>
        private const int ConversionIndexSegments = 16;
        /// <summary>
        /// Error definitions use this value only for their parameter identifier index. Their group
        /// and name indexes, all three parameter indexes and the source channel id index use
        /// ConversionIndexSegments (16). The channel data source index uses one segment per data
        /// source type instead.
        /// </summary>
        private const int ErrorDefinitionIndexSegments = 4;
        private const int EventDefinitionIndexSegments = 4;

        /// <summary>
        /// Fixed at construction and handed to the FastConfigWriter in ToStream.
        /// </summary>
        private readonly SELNEVO.Configuration.Configuration configuration;
        private readonly string type;
        private readonly string identity;
        /// <summary>
        /// Optional settings filled by the fluent methods; null means the feature is off. ToStream
        /// encrypts only when encryptionKeyId is non-null and signs only when signatureKeyId is
        /// non-null.
        /// </summary>
        private SourceChannelMappings sourceChannelMappings;
        private string encryptionKeyId;
        private byte[] encryptionKey;
        private string signatureKeyId;
        private byte[] signatureKey;
        private string signatureSoftware;
        /// <summary>
        /// Filled in call order by WithReferenceTo, with no duplicate check, and handed to the
        /// writer just before commit.
        /// </summary>
        private readonly List<IdentityRef> identityRefs = new List<IdentityRef>();
        /// <summary>
        /// Private, so the only way in is Serialize and its null checks.
        /// </summary>
        private FastConfigSerializer(
            SELNEVO.Configuration.Configuration configuration,
            string type,
            string identity)
        {
            this.configuration = configuration;
            this.type = type;
            this.identity = identity;
        }

        /// <summary>
        /// Configure serialisation for a given configuration.
        /// </summary>
        /// <param name="configuration">Configuration. Must be complete and correct - inconsistent configurations are not supported.</param>
        /// <param name="type">Type of configuration locator that will refer to this configuration e.g "OMDConfiguration"</param>
        /// <param name="identity">Identity of configuration locator that will refer to this configuration e.g "0.123.4.5"</param>
        public static FastConfigSerializer Serialize(
            SELNEVO.Configuration.Configuration configuration,
            string type,
            string identity)
        {
            // Only nulls are rejected here; the configuration's contents are not checked.
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (identity == null)
            {
                throw new ArgumentNullException(nameof(identity));
            }
            // Nothing is written yet. All output happens in ToStream.
            return new FastConfigSerializer(configuration, type, identity);
        }

        /// <summary>
        /// Reference to other configuration identified by type and identity. Only one level of indirection
        /// is supported i.e you can only reference directly, references cannot point to your references.
        ///
        /// This is not for sub-file references, as that is embedded record reference handled automatically by serialiser.
        /// </summary>
        /// <param name="type">Type of configuration locator that will refer to this configuration e.g "OMDConfiguration"</param>
        /// <param name="identity">Identity of configuration locator that will refer to this configuration e.g "0.123.4.5"</param>
        /// <returns>Itself for aggregating pattern</returns>
        public FastConfigSerializer WithReferenceTo(
            string type,
            string identity)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (identity == null)
            {
                throw new ArgumentNullException(nameof(identity));
            }
            // Every call appends a new entry, so the same type and identity given twice is
            // registered twice.
            identityRefs.Add(new IdentityRef
            {
                Identity = identity,
                Type = type
            });
            return this;
        }

        /// <summary>
        /// Configures serialisation to include source channels (required if your configuration is to be converted to source channels).
        /// </summary>
        /// <param name="sourceChannelMappings">Mappings e.g as read from source channel description source</param>
        /// <returns>Itself for aggregating pattern</returns>
        public FastConfigSerializer SourceChannels(
            SourceChannelMappings sourceChannelMappings)
        {
            if (sourceChannelMappings == null)
            {
                throw new ArgumentNullException(nameof(sourceChannelMappings));
            }
            // A later call replaces the mappings from an earlier one.
            this.sourceChannelMappings = sourceChannelMappings;
            return this;
        }

        /// <summary>
        /// Configures serialisation to encrypt configuration.
        /// </summary>
        /// <param name="keyId">Id of key that will be placed in block headers, to remind most recent configurations what key to use to decrypt/sign</param>
        /// <param name="key">Key used to encrypt data.</param>
        /// <returns>Itself for aggregating pattern</returns>
        public FastConfigSerializer WithEncryption(string keyId, byte[] key)
        {
            if (keyId == null)
            {
                throw new ArgumentNullException(nameof(keyId));
            }
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            // The array reference itself is kept, so changes the caller makes to it before
            // ToStream change the key that is used. A second call replaces both values.
            encryptionKeyId = keyId;
            encryptionKey = key;
            return this;
        }

        /// <summary>
        /// Configures serialisation to sign configuration.
        /// </summary>
        /// <param name="keyId">Id of key that will be placed in block headers, to remind most recent configurations what key to use to decrypt/sign</param>
        /// <param name="key">Key used to sign data.</param>
        /// <returns>Itself for aggregating pattern</returns>
        public FastConfigSerializer WithSignature(string keyId, byte[] key, string software)
        {
            if (keyId == null)
            {
                throw new ArgumentNullException(nameof(keyId));
            }
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (software == null)
            {
                throw new ArgumentNullException(nameof(software));
            }
            // Stored only. The key, id and software are used together in CommitAndSign once
            // ToStream runs.
            signatureKeyId = keyId;
            signatureKey = key;
            signatureSoftware = software;
            return this;
        }

        /// <summary>
        /// Terminating operation...starts serialisation.
        /// </summary>
        /// <param name="stream">Target stream.</param>
        /// <returns>Metadata</returns>
        public string ToStream(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            // The writer is disposed when this block ends, both after the commit returns and when
            // a section throws.
            using (var writer = new FastConfigWriter(stream, type, identity))
            {
                // The key is handed over once. From here on only the writer's Encrypting flag is
                // switched per section.
                if (encryptionKeyId != null)
                {
                    writer.Encrypt(encryptionKeyId, encryptionKey);
                }

                // Step 1: write the sections.
                SetEncryptionState(writer, encryptIfAvailable: true);
                // Encrypting is writer state, so each section is written under whatever value was
                // set just before it. With a key configured, parameters, conversions, event
                // definitions and error definitions are encrypted, while channels and source
                // channel descriptions are not. Without a key, every section is written
                // unencrypted.
                var parameters = SerializeParameters(writer, configuration);
                // Channels are always written with encryption off, even when a key was configured.
                SetEncryptionState(writer, encryptIfAvailable: false);
                var channels = SerializeChannels(writer, configuration);
                // Turned back on for the next three sections, but only if a key was configured.
                SetEncryptionState(writer, encryptIfAvailable: true);
                var conversions = SerializeConversions(writer, configuration);
                var eventDefinitions = SerializeEventDefinitions(writer, configuration);
                var errorDefinitions = SerializeErrorDefinitions(writer, configuration);
                // Turned off before the source channel descriptions.
                SetEncryptionState(writer, encryptIfAvailable: false);

                // Returns null when SourceChannels was never called or the mappings are empty.
                var sourceChannelDescriptions = SerializeSourceChannelDescriptions(writer, sourceChannelMappings);

                // Step 2: write header.
                var ffcLayout = new FFCLayout();
                // A section serializer returns null when it has nothing to write. The header
                // property is then left unset, and the section is simply absent.
                if (parameters != null)
                {
                    ffcLayout.Parameters = parameters;
                }
                if (channels != null)
                {
                    ffcLayout.Channels = channels;
                }
                if (conversions != null)
                {
                    ffcLayout.Conversions = conversions;
                }
                if (eventDefinitions != null)
                {
                    ffcLayout.EventDefinitions = eventDefinitions;
                }
                if (errorDefinitions != null)
                {
                    ffcLayout.ErrorDefinitions = errorDefinitions;
                }
                if (sourceChannelDescriptions != null)
                {
                    ffcLayout.SourceChannelDescriptions = sourceChannelDescriptions;
                }

                // Add applications to header.
                foreach (var app in configuration.GetApplications())
                {
                    // One entry per application, keyed by its name. Adding a name that is already
                    // in the protobuf map throws, so application names must be unique.
                    var appLayout = new Application
                    {
                        Description = app.Description,
                    };
                    var identity = app.Identity;
                    if (identity != null)
                    {
                        // The presence flags describe the values, which are always copied. For
                        // example, version 0 sets HasApplicationVersion to false while
                        // ApplicationVersion is still written as 0. An empty CommsPath likewise
                        // clears HasApplicationCommsPath.
                        var version = identity.ApplicationVersionId;
                        appLayout.HasApplicationId = true;
                        appLayout.HasApplicationVersion = version.Version != 0;
                        appLayout.HasApplicationCommsPath = identity.CommsPath.Length > 0;
                        appLayout.ApplicationId = identity.ApplicationVersionId.Id;
                        appLayout.ApplicationVersion = identity.ApplicationVersionId.Version;
                        appLayout.ApplicationCommsPath = identity.CommsPath;
                    }
                    // Without RDA info, OwnerId and RdaSupport keep their protobuf defaults.
                    var rdaInfo = app.RdaInfo;
                    if (rdaInfo != null)
                    {
                        appLayout.OwnerId = rdaInfo.OwnerId;
                        // The cast maps by numeric value, so both RdaSupport enums must keep the
                        // same numbers. The same holds for every enum cast in this class.
                        appLayout.RdaSupport = (Configuration.Format.Protobuf.RdaSupport)rdaInfo.RdaSupport;
                    }
                    ffcLayout.Applications.Add(app.Name, appLayout);
                }

                // Configure metadata
                var flags = (FastConfigFlags)0;
                // HasSourceChannels is the only flag set here, so Flags is 0 unless a source
                // channel section was written.
                if (sourceChannelDescriptions != null)
                {
                    flags |= FastConfigFlags.HasSourceChannels;
                }
                // Set after all the sections so the flags reflect what was actually produced.
                ffcLayout.Metadata = new FFCLayout.Types.Metadata
                {
                    Flags = (int)flags,
                    MajorVersion = MajorVersion,
                    MinorVersion = MinorVersion
                };

                // Register identity references
                foreach (var identityRef in identityRefs)
                {
                    // Registered after every section has been written and right before the commit.
                    writer.AddIdentityRef(identityRef);
                }

                // Signing depends only on whether WithSignature was called. Either way, the header
                // layout goes to the writer last, once all blocks are written.
                if (signatureKeyId != null)
                {
                    return writer.CommitAndSign(ffcLayout, signatureKeyId, signatureKey, signatureSoftware);
                }
                else
                {
                    return writer.Commit(ffcLayout);
                }
            }
        }

        /// <summary>
        /// Passing false always turns encryption off. Passing true turns it on only when
        /// WithEncryption stored a key id, so without a key Encrypting is never set to true.
        /// </summary>
        private void SetEncryptionState(FastConfigWriter writer, bool encryptIfAvailable)
        {
            if (encryptIfAvailable)
            {
                // Re-enable encryption if initially configured.
                if (encryptionKeyId != null)
                {
                    writer.Encrypting = true;
                }
            }
            else
            {
                writer.Encrypting = false;
            }
        }

        /// <summary>
        /// Returns null for a configuration with no channels. Otherwise it writes the channel
        /// records, then builds a dense id-to-record table and a data source index. FirstChannelId
        /// is the id that position 0 of that table stands for.
        /// </summary>
        private static FFCLayout.Types.Channels SerializeChannels(
            FastConfigWriter writer,
            SELNEVO.Configuration.Configuration configuration)
        {
            var all = new SerChannels(configuration);
            if (all.IsEmpty)
            {
                return null;
            }
            // This must run before MakeRecordRefs, which reads the RecordRef each write stores on
            // the wrapper.
            var committedChannelsBlocks = WriteChannels(writer, all);
            var channelRefs = MakeRecordRefs(all.AllChannels);
            var firstChannelId = all.IsEmpty ? 0 : all.AllChannels[0].Channel.Id;
            // Keys are the data source names as text. The segment count is the number of data
            // source types, so each type can get its own index block.
            var dataSourceIndexBlockList = all
                .ToIndex(x => x.DataSource.ToString())
                .WriteIndexTo(writer, all.ChannelsByDataSourceType.Count);

            return new FFCLayout.Types.Channels
            {
                ChannelBlocks = committedChannelsBlocks,
                ChannelCount = all.AllChannels.Count,
                ChannelRefs = channelRefs,
                FirstChannelId = firstChannelId,
                DataSourceIndex = dataSourceIndexBlockList
            };
        }

        /// <summary>
        /// Writes the channels in AllChannels order. Each wrapper receives its RecordRef, which
        /// MakeRecordRefs later reads in that same order.
        /// </summary>
        private static BlockList WriteChannels(
            FastConfigWriter writer,
            SerChannels channels)
        {
            var channelBlockListCommitter = writer.StartRecordsBlockList(ChannelsBlockSize);

            foreach (var serChannel in channels.AllChannels)
            {
                var channel = serChannel.Channel;
                var channelLayout = new Configuration.Format.Protobuf.Channel
                {
                    Id = channel.Id,
                    Name = channel.Name,
                    DataSource = (Configuration.Format.Protobuf.Channel.Types.DataSource)channel.DataSource,
                    DataType = (Configuration.Format.Protobuf.Channel.Types.DataType)channel.DataType,
                    Interval = (ulong)channel.Interval
                };

                serChannel.RecordRef = channelBlockListCommitter.WriteRecord(channelLayout);
            }

            // Commit closes the block list and returns its description for the header.
            return channelBlockListCommitter.Commit();
        }

        /// <summary>
        /// Builds parallel lists so that a lookup for a channel id is at position id -
        /// FirstChannelId. For ids 5, 6 and 9, the entries are 5, 6, -1, -1, 9: ids 7 and 8 become
        /// placeholders, and 9 sits at position 4. The table only lines up this way when ids arrive
        /// in ascending order. A repeated id adds a second entry and shifts every later position by
        /// one.
        /// </summary>
        private static RecordRefs MakeRecordRefs(IEnumerable<SerChannel> channels)
        {
            var sawAnyId = false;
            var currentId = 0U;
            var recordRefs = new RecordRefs();
            foreach (var channel in channels)
            {
                // sawAnyId stops gap filling before the first channel, so the table starts at the
                // first id rather than at 0. Afterwards, each missing id between the previous and
                // the current one gets a placeholder.
                for (; currentId + 1 < channel.Id && sawAnyId; currentId++)
                {
                    // Block number -1 marks an id with no channel, and its offset is 0.
                    recordRefs.BlockNumbers.Add(-1);
                    recordRefs.UncompressedOffsets.Add(0);
                }

                currentId = channel.Id;
                sawAnyId = true;

                var recordRef = channel.RecordRef;
                recordRefs.BlockNumbers.Add(recordRef.BlockNumber);
                recordRefs.UncompressedOffsets.Add(recordRef.UncompressedOffset);
            }
            return recordRefs;
        }

        /// <summary>
        /// Returns null when there are no event definitions. Otherwise it writes the records first
        /// and then builds three lookups: hex id, id code and qualified id. Each lookup becomes an
        /// index block list with EventDefinitionIndexSegments (4) segments plus a bloom filter.
        /// </summary>
        private static FFCLayout.Types.EventDefinitions SerializeEventDefinitions(
            FastConfigWriter writer,
            SELNEVO.Configuration.Configuration configuration)
        {
            var eventDefinitions = new SerEventDefinitions(configuration);
            if (eventDefinitions.IsEmpty)
            {
                return null;
            }
            var committedEventDefinitionBlocks = WriteEventDefinitions(writer, eventDefinitions);

            // Built only after WriteEventDefinitions, so every wrapper already holds its
            // RecordRef.
            var idIndex = eventDefinitions
                .ToIndex(e => e.HexId);
            var idCodeIndex = eventDefinitions
                .ToIndex(e => e.IdCode);
            var qualifiedIdIndex = eventDefinitions
                .ToIndex(e => e.QualifiedId);
            // Initializer assignments run top to bottom, so the writer receives the hex id index,
            // its filter, the id code index, its filter and so on, in that order.
            var layout = new FFCLayout.Types.EventDefinitions
            {
                EventDefinitionBlocks = committedEventDefinitionBlocks,
                EventDefinitionCount = eventDefinitions.Count,
                HexIdIndex = idIndex.WriteIndexTo(writer, EventDefinitionIndexSegments),
                HexIdFilter = idIndex.WriteBloomFilterTo(writer),
                IdCodeIndex = idCodeIndex.WriteIndexTo(writer, EventDefinitionIndexSegments),
                IdCodeFilter = idCodeIndex.WriteBloomFilterTo(writer),
                QualifiedIdIndex = qualifiedIdIndex.WriteIndexTo(writer, EventDefinitionIndexSegments),
                QualifiedIdFilter = qualifiedIdIndex.WriteBloomFilterTo(writer)
            };

            // Each application group gets one scroll region: a start RecordRef plus a record
            // count, as SerializeConversions builds explicitly. A group's records therefore have
            // to sit next to one another in write order.
            foreach (var appGroup in eventDefinitions.ApplicationGroups)
            {
                layout.ApplicationGroups.Add(
                    new FFCLayout.Types.EventDefinitions.Types.ApplicationGroup
                    {
                        Name = appGroup.ApplicationName,
                        All = appGroup.AllEventDefinitions.AsScrollRegion()
                    });
            }

            return layout;
        }
        /// <summary>
        /// Writes the event definitions in enumeration order and stores each RecordRef on its
        /// wrapper for the indexes and group regions. ApplicationGroupIndex links each record to
        /// its application group.
        /// </summary>
        private static BlockList WriteEventDefinitions(
            FastConfigWriter writer,
            SerEventDefinitions eventDefinitions)
        {
            var eventDefinitionBlockListCommitter = writer.StartRecordsBlockList(EventDefinitionsBlockSize);

            foreach (var serEventDefinition in eventDefinitions)
            {
                var eventDefinition = serEventDefinition.EventDefinition;
                var eventDefinitionLayout = new SELNEVO.FFC.Configuration.Format.Protobuf.EventDefinition
                {
                    ApplicationGroupIndex = serEventDefinition.ApplicationGroupIndex,
                    Description = eventDefinition.Description,
                    Id = eventDefinition.Id,
                    Priority = (Configuration.Format.Protobuf.EventDefinition.Types.Priority)eventDefinition.Priority,
                    IdCode = eventDefinition.IdCode
                };
                eventDefinitionLayout.ConversionNames.AddRange(eventDefinition.ConversionNames);

                serEventDefinition.RecordRef = eventDefinitionBlockListCommitter.WriteRecord(eventDefinitionLayout);
            }

            return eventDefinitionBlockListCommitter.Commit();
        }

        /// <summary>
        /// Returns null when there are no error definitions. Otherwise it writes the records, then
        /// three lookups: parameter identifiers, group and name. The parameter identifier index
        /// uses 4 segments, while the group and name indexes use 16.
        /// </summary>
        private static FFCLayout.Types.ErrorDefinitions SerializeErrorDefinitions(
            FastConfigWriter writer,
            SELNEVO.Configuration.Configuration configuration)
        {
            var errorDefinitions = new SerErrorDefinitions(configuration);
            if (errorDefinitions.IsEmpty)
            {
                return null;
            }
            var committedErrorDefinitionBlocks = WriteErrorDefinitions(writer, errorDefinitions);

            var nameIndex = errorDefinitions
                .ToIndex(e => e.Name);
            var groupIndex = errorDefinitions
                .ToIndex(e => e.Group);
            var parameterIdentifierIndex = errorDefinitions
                .ToIndex(e => e.ParameterIdentifiers);
            // The writer receives each index followed by its filter, in the order these
            // assignments appear.
            var layout = new FFCLayout.Types.ErrorDefinitions
            {
                ErrorDefinitionBlocks = committedErrorDefinitionBlocks,
                ErrorDefinitionCount = errorDefinitions.Count,
                ParameterIdentifierIndex = parameterIdentifierIndex.WriteIndexTo(writer, ErrorDefinitionIndexSegments),
                ParameterIdentifierFilter = parameterIdentifierIndex.WriteBloomFilterTo(writer),
                GroupIndex = groupIndex.WriteIndexTo(writer, ConversionIndexSegments),
                GroupFilter = groupIndex.WriteBloomFilterTo(writer),
                NameIndex = nameIndex.WriteIndexTo(writer, ConversionIndexSegments),
                NameFilter = nameIndex.WriteBloomFilterTo(writer)
            };

            // One scroll region per application group, over that group's error definitions.
            foreach (var appGroup in errorDefinitions.ApplicationGroups)
            {
                layout.ApplicationGroups.Add(
                    new FFCLayout.Types.ErrorDefinitions.Types.ApplicationGroup
                    {
                        Name = appGroup.ApplicationName,
                        All = appGroup.AllErrorDefinitions.AsScrollRegion()
                    });
            }

            return layout;
        }
        /// <summary>
        /// Writes the error definitions in enumeration order and sets each wrapper's RecordRef,
        /// which the indexes and group regions depend on.
        /// </summary>
        private static BlockList WriteErrorDefinitions(
            FastConfigWriter writer,
            SerErrorDefinitions errorDefinitions)
        {
            var errorDefinitionBlockListCommitter = writer.StartRecordsBlockList(ErrorDefinitionsBlockSize);

            foreach (var serErrorDefinition in errorDefinitions)
            {
                var errorDefinition = serErrorDefinition.ErrorDefinition;
                var errorDefinitionLayout = new SELNEVO.FFC.Configuration.Format.Protobuf.ErrorDefinition
                {
                    ApplicationGroupIndex = serErrorDefinition.ApplicationGroupIndex,
                    Name = errorDefinition.Name,
                    Group = errorDefinition.Group,
                    Description = errorDefinition.Description,
                    Bit = errorDefinition.Bit,
                    CurrentErrorIdentifier = errorDefinition.CurrentErrorIdentifier,
                    LoggedErrorIdentifier = errorDefinition.LoggedErrorIdentifier
                };

                serErrorDefinition.RecordRef = errorDefinitionBlockListCommitter.WriteRecord(errorDefinitionLayout);
            }

            return errorDefinitionBlockListCommitter.Commit();
        }

        /// <summary>
        /// Returns null when there are no conversions. Otherwise it writes all conversion records,
        /// then a single name index with 16 segments plus its bloom filter. Each application group
        /// then gets an All region and one region for each conversion kind.
        /// </summary>
        private static FFCLayout.Types.Conversions SerializeConversions(
            FastConfigWriter writer,
            SELNEVO.Configuration.Configuration configuration)
        {
            var conversions = new SerConversions(configuration);
            if (conversions.IsEmpty)
            {
                return null;
            }
            var committedConversionBlocks = WriteConversions(writer, conversions);

            var nameIndex = conversions
                .ToIndex(c => c.Name);
            var nameIndexBlockList = nameIndex
                .WriteIndexTo(writer, ConversionIndexSegments);
            var layout = new FFCLayout.Types.Conversions
            {
                ConversionBlocks = committedConversionBlocks,
                ConversionCount = conversions.Count,
                NameIndex = nameIndexBlockList,
                NameFilter = nameIndex.WriteBloomFilterTo(writer)
            };

            // First() throws on an empty sequence, so every application group here must hold at
            // least one conversion. The All region spans appGroup.Count records from that first
            // one.
            foreach (var appGroup in conversions.ApplicationGroups)
            {
                layout.ApplicationGroups.Add(
                    new FFCLayout.Types.Conversions.Types.ApplicationGroup
                    {
                        Name = appGroup.ApplicationName,
                        All = new ScrollRegion
                        {
                            RecordRef = appGroup.AllConversions.First().RecordRef,
                            RecordCount = appGroup.Count
                        },
                        Rational = appGroup.RationalConversions.AsScrollRegion(),
                        Table = appGroup.TableConversions.AsScrollRegion(),
                        Text = appGroup.TextConversions.AsScrollRegion(),
                        Formula = appGroup.FormulaConversions.AsScrollRegion()
                    });
            }

            return layout;
        }

        /// <summary>
        /// Within each application group, it writes rational, then table, then text, then formula
        /// conversions. This fixed order keeps each kind's records adjacent and keeps the whole
        /// group contiguous, which the per-kind and All scroll regions rely on.
        /// </summary>
        private static BlockList WriteConversions(
            FastConfigWriter writer,
            SerConversions conversions)
        {
            var conversionBlockListCommitter = writer.StartRecordsBlockList(ConversionsBlockSize);

            foreach (var appGroup in conversions.ApplicationGroups)
            {
                foreach (var serConversion in appGroup.RationalConversions)
                {
                    // Each list is expected to hold only its own kind. A conversion of another
                    // type here throws InvalidCastException.
                    var conversion = (RationalConversion)serConversion.Conversion;
                    var conversionLayout = new SELNEVO.FFC.Configuration.Format.Protobuf.Conversion
                    {
                        ApplicationGroupIndex = serConversion.ApplicationGroupIndex,
                        Name = conversion.Name,
                        Unit = conversion.Unit,
                        Format = conversion.Format,
                        RationalDef = new SELNEVO.FFC.Configuration.Format.Protobuf.Conversion.Types.RationalDef
                    {
                            C1 = conversion.C1,
                            C2 = conversion.C2,
                            C3 = conversion.C3,
                            C4 = conversion.C4,
                            C5 = conversion.C5,
                            C6 = conversion.C6
                        }
                    };

                    // The RecordRef stored on the wrapper is what the name index and the scroll
                    // regions read later.
                    serConversion.RecordRef = conversionBlockListCommitter.WriteRecord(conversionLayout);
                }
                foreach (var serConversion in appGroup.TableConversions)
                {
                    // The collection initializers pass each whole sequence to the repeated field's
                    // Add, which appends every element in order.
                    var conversion = (TableConversion)serConversion.Conversion;
                    var conversionLayout = new SELNEVO.FFC.Configuration.Format.Protobuf.Conversion
                    {
                        ApplicationGroupIndex = serConversion.ApplicationGroupIndex,
                        Name = conversion.Name,
                        Unit = conversion.Unit,
                        Format = conversion.Format,
                        TableDef = new SELNEVO.FFC.Configuration.Format.Protobuf.Conversion.Types.TableDef
                        {
                            RawValues =
                            {
                                conversion.RawValues
                            },
                            CalibratedValues =
                            {
                                conversion.CalibratedValues
                            },
                            Interpolated = conversion.Interpolated
                        }
                    };

                    serConversion.RecordRef = conversionBlockListCommitter.WriteRecord(conversionLayout);
                }
                foreach (var serConversion in appGroup.TextConversions)
                {
                    // Keys and values are copied as two separate lists. They line up position by
                    // position only if the table enumerates Keys and Values in the same order, as
                    // the standard dictionaries do.
                    var conversion = (TextConversion)serConversion.Conversion;
                    var conversionLayout = new SELNEVO.FFC.Configuration.Format.Protobuf.Conversion
                    {
                        ApplicationGroupIndex = serConversion.ApplicationGroupIndex,
                        Name = conversion.Name,
                        Unit = conversion.Unit,
                        Format = conversion.Format,
                        TextDef = new SELNEVO.FFC.Configuration.Format.Protobuf.Conversion.Types.TextDef
                        {
                            LookupKeys =
                            {
                                conversion.Table.Keys
                            },
                            LookupTextValues =
                            {
                                conversion.Table.Values
                            },
                            DefaultTextValue = conversion.DefaultValue
                        }
                    };

                    serConversion.RecordRef = conversionBlockListCommitter.WriteRecord(conversionLayout);
                }
                foreach (var serConversion in appGroup.FormulaConversions)
                {
                    // Only the formula text is stored, not an evaluated form.
                    var conversion = (FormulaConversion)serConversion.Conversion;
                    var conversionLayout = new SELNEVO.FFC.Configuration.Format.Protobuf.Conversion
                    {
                        ApplicationGroupIndex = serConversion.ApplicationGroupIndex,
                        Name = conversion.Name,
                        Unit = conversion.Unit,
                        Format = conversion.Format,
                        FormulaDef = new SELNEVO.FFC.Configuration.Format.Protobuf.Conversion.Types.FormulaDef
                        {
                            Formula = conversion.Formula
                        }
                    };

                    serConversion.RecordRef = conversionBlockListCommitter.WriteRecord(conversionLayout);
                }
            }

            return conversionBlockListCommitter.Commit();
        }

        /// <summary>
        /// Returns null when there are no parameters. Parameters are written before groups because
        /// each group record lists its parameters' RecordRefs. The identifier,
        /// identifier-without-app and name indexes each use 16 segments and a bloom filter.
        /// </summary>
        private static FFCLayout.Types.Parameters SerializeParameters(
            FastConfigWriter writer,
            SELNEVO.Configuration.Configuration configuration)
        {
            var serParameters = new SerParameters(configuration);
            if (serParameters.IsEmpty)
            {
                return null;
            }
            var committedParameterBlocks = WriteParameters(writer, serParameters);
            // RootParameterGroups yields one root per application group. WriteGroups numbers them
            // by position, and that number becomes each group's ApplicationGroupIndex.
            var committedParameterGroupBlocks = WriteGroups(writer, serParameters.RootParameterGroups);

            var identifierIndex = serParameters
                .ToIndex(p => p.Identifier);
            var identifierWithoutAppIndex = serParameters
                .ToIndex(p => p.IdentifierWithoutAppName);
            var nameIndex = serParameters
                .ToIndex(p => p.Name);
            var layout = new FFCLayout.Types.Parameters
            {
                GroupBlocks = committedParameterGroupBlocks,
                ParameterBlocks = committedParameterBlocks,
                GroupCount = serParameters.ParameterGroupCount,
                ParameterCount = serParameters.ParameterCount,
                IdentifierIndex = identifierIndex.WriteIndexTo(writer, ConversionIndexSegments),
                IdentifierFilter = identifierIndex.WriteBloomFilterTo(writer),
                IdentifierWithoutAppIndex = identifierWithoutAppIndex.WriteIndexTo(writer, ConversionIndexSegments),
                IdentifierWithoutAppFilter = identifierWithoutAppIndex.WriteBloomFilterTo(writer),
                NameIndex = nameIndex.WriteIndexTo(writer, ConversionIndexSegments),
                NameFilter = nameIndex.WriteBloomFilterTo(writer)
            };

            // RootGroup reads the RecordRef that WriteGroups set on the root. FirstOrDefault means
            // an application with no parameters, or no standard parameters, gets a region with no
            // RecordRef and its count instead of throwing.
            foreach (var appGroup in serParameters.ApplicationGroups)
            {
                layout.ApplicationGroups.Add(
                    new FFCLayout.Types.Parameters.Types.ApplicationGroup
                    {
                        Name = appGroup.ApplicationName,
                        RootGroup = appGroup.RootParameterGroup.RecordRef,
                        AllParameters = new ScrollRegion
                        {
                            RecordRef = appGroup.AllParameters.FirstOrDefault()?.RecordRef,
                            RecordCount = appGroup.AllParametersCount
                        },
                        StandardParameters = new ScrollRegion
                        {
                            RecordRef = appGroup.AllStandardParameters.FirstOrDefault()?.RecordRef,
                            RecordCount = appGroup.StandardParametersCount
                        },
                        VirtualParameters = appGroup.VirtualParameters.AsScrollRegion(),
                        StandardErrorParameters = appGroup.StandardErrorParameters.AsScrollRegion()
                    });
            }

            return layout;
        }

        /// <summary>
        /// Embedded RecordRef serialisation is tricky because we're writing something (ParameterGroup) that has
        /// a forward reference (to newly written Parameters -> Group), but each of those object types relies on references
        /// from the other (ParameterGroup needs refs to Params, and Params need refs to ParameterGroups). We resolve this
        /// as follows:
        ///     - During write of parameters, we stash reference against a side channel e.g param.RecordRef = <ref>
        ///     - After committing parameters, write groups, as groups contain refs to parameters
        /// </summary>
        private static BlockList WriteGroups(
            FastConfigWriter writer,
            IEnumerable<SerParameterGroup> groups)
        {
            // Parameter groups for every application share one block list.
            var parentParameterGroupBlockListCommitter = writer.StartRecordsBlockList(GroupBlockSize);

            // The position of the current root in groups, counted from 0. Every group written
            // beneath that root is stamped with it as ApplicationGroupIndex.
            var applicationGroup = 0;
            foreach (var parameterGroup in groups)
            {
                // A parent reads each child's RecordRef below, so this sequence must yield every
                // child before its parent. Otherwise the child refs added to the parent would not
                // be set yet.
                foreach (var group in parameterGroup.BottomUpSubtreeGroups())
                {
                    var g = group.ParameterGroup;
                    // IsApplicationGroup is true only for the root itself. A group with no subtree
                    // scroll start gets a region without a RecordRef.
                    var groupLayout = new SELNEVO.FFC.Configuration.Format.Protobuf.ParameterGroup
                    {
                        ApplicationGroupIndex = applicationGroup,
                        Description = g.Description,
                        Identifier = g.Identifier,
                        ChildSubtreeGroups = new ScrollRegion
                        {
                            RecordRef = group.ChildSubtreeGroupsScrollStart?.RecordRef,
                            RecordCount = group.ChildSubtreeGroupsCount
                        },
                        ChildSubtreeParametersCount = group.ChildSubtreeParametersCount,
                        IsApplicationGroup = (group == parameterGroup)
                    };

                    foreach (var childGroup in group.ChildGroups)
                    {
                        groupLayout.ChildGroups.Add(childGroup.RecordRef);
                    }

                    // These refs already exist because WriteParameters ran before WriteGroups.
                    foreach (var parameter in group.Parameters)
                    {
                        groupLayout.ParameterRefs.Add(parameter.RecordRef);
                    }

                    // Stored so that this group's parent, written later, can reference it.
                    group.RecordRef = parentParameterGroupBlockListCommitter.WriteRecord(groupLayout);
                }

                applicationGroup++;
            }

            return parentParameterGroupBlockListCommitter.Commit();
        }

        /// <summary>
        /// Writes each parameter once, in enumeration order. A wrapper that already has a RecordRef
        /// is skipped, so if the same wrapper appears more than once, all later appearances reuse
        /// the first record.
        /// </summary>
        private static BlockList WriteParameters(
            FastConfigWriter writer,
            SerParameters serParameters)
        {
            var parameterBlockListCommitter = writer.StartRecordsBlockList(ParametersBlockSize);

            foreach (var serParameter in serParameters)
            {
                if (serParameter.RecordRef == null)
                {
                    var parameter = serParameter.Parameter;
                    var parameterLayout = new SELNEVO.FFC.Configuration.Format.Protobuf.Parameter
                    {
                        ApplicationGroupIndex = serParameter.ApplicationGroupIndex,
                        Type = (Configuration.Format.Protobuf.ParameterType)parameter.Type,
                        Identifier = parameter.Identifier,
                        Name = parameter.Name,
                        Description = parameter.Description,
                        ByteOrder = (Configuration.Format.Protobuf.ByteOrder)parameter.ByteOrder,
                        ConversionName = parameter.ConversionName,
                        MinimumValue = parameter.MinimumValue,
                        MaximumValue = parameter.MaximumValue,
                        WarningMinimumValue = parameter.WarningMinimumValue,
                        WarningMaximumValue = parameter.WarningMaximumValue,
                        BitShift = parameter.BitShift,
                        DataBitMask = parameter.DataBitMask,
                        ErrorBitMask = parameter.ErrorBitMask,
                        OffsetValue = parameter.OffsetValue
                    };
                    // Ids of the channels that carry this parameter, copied as they are.
                    parameterLayout.Channels.AddRange(parameter.ChannelIds);

                    // The Has flags mark overrides that were present. A null override leaves both
                    // its flag and its value at their defaults.
                    if (parameter.FormatOverride != null)
                    {
                        parameterLayout.HasFormatOverride = true;
                        parameterLayout.FormatOverride = parameter.FormatOverride;
                    }
                    if (parameter.UnitOverride != null)
                    {
                        parameterLayout.HasUnitOverride = true;
                        parameterLayout.UnitOverride = parameter.UnitOverride;
                    }
                    // A function definition is attached only when HasFunction is true. Otherwise
                    // the Function field stays unset.
                    if (parameter.HasFunction)
                    {
                        parameterLayout.Function = new SELNEVO.FFC.Configuration.Format.Protobuf.Parameter.Types.FunctionDef
                        {
                            FunctionLanguageType = (Configuration.Format.Protobuf.FunctionLanguageType)parameter.Function.LanguageType,
                            FunctionCode = parameter.Function.FunctionCode
                        };
                    }

                    serParameter.RecordRef = parameterBlockListCommitter.WriteRecord(parameterLayout);
                }
            }

            return parameterBlockListCommitter.Commit();
        }

        private static FFCLayout.Types.SourceChannelDescriptions SerializeSourceChannelDescriptions(
            FastConfigWriter writer,
            SourceChannelMappings sourceChannelMappings)
        {
            // When SourceChannels was never called, or the mappings are empty, no section is
            // produced and the HasSourceChannels flag stays clear.
            if (sourceChannelMappings == null)
            {
                return null;
            }
            var serChannelMappings = new SerSourceChannelMappings(sourceChannelMappings);
            if (serChannelMappings.IsEmpty)
            {
                return null;
            }
            // Logged descriptions are written first, then row descriptions. That order is what
            // lets the LoggedChannels and RowChannels regions each start at their own list's first
            // record.
            var committedSourceChannelBlocks = WriteSourceChannelMappings(writer, serChannelMappings);
            // Keys are source channel ids as text, with 16 index segments and a bloom filter.
            var sourceChannelIdIndex = serChannelMappings
                .ToIndex(sc => sc.SourceChannelId.ToString());
            var sourceChannelIdIndexBlockList
                = sourceChannelIdIndex.WriteIndexTo(writer, ConversionIndexSegments);
            // SourceChannelCount counts both lists. An empty list yields a region with no
            // RecordRef and a count of 0.
            return new FFCLayout.Types.SourceChannelDescriptions
            {
                SourceChannelBlocks = committedSourceChannelBlocks,
                SourceChannelCount = serChannelMappings.RowChannelDescs.Count
                                     + serChannelMappings.LoggedChannelDescs.Count,
                LoggedChannels = new ScrollRegion
                {
                    RecordRef = serChannelMappings.LoggedChannelDescs
                                    .Select(c => c.RecordRef)
                                    .FirstOrDefault(),
                    RecordCount = serChannelMappings.LoggedChannelDescs.Count
                },
                RowChannels = new ScrollRegion
                {
                    RecordRef = serChannelMappings.RowChannelDescs
                                    .Select(c => c.RecordRef)
                                    .FirstOrDefault(),
                    RecordCount = serChannelMappings.RowChannelDescs.Count
                },
                SourceChannelIdIndex = sourceChannelIdIndexBlockList,
                SourceChannelIdFilter = sourceChannelIdIndex.WriteBloomFilterTo(writer)
            };
        }

        private static BlockList WriteSourceChannelMappings(
            FastConfigWriter writer,
            SerSourceChannelMappings channelMappings)
        {
            //We are expecting alot of source channels which are fairly compact. So the block size should be set to be higher than the default.
            var blockListCommitter = writer.StartRecordsBlockList(ChannelsBlockSize * 4);
            // Concatenating logged before row keeps each list contiguous, which matches the two
            // scroll regions built by the caller.
            foreach (var serSourceChannelDesc in channelMappings.LoggedChannelDescs.Concat(channelMappings.RowChannelDescs))
            {
                var sourceChannelDesc = serSourceChannelDesc.SourceChannelDesc;

                var chDescView = new Configuration.Format.Protobuf.SourceChannelDescription
                {
                    DataType = (Configuration.Format.Protobuf.SourceChannelDescription.Types.SourceDataType)sourceChannelDesc.DataType,
                    Interval = sourceChannelDesc.Interval,
                    ChannelByteOrder = (Configuration.Format.Protobuf.ByteOrder)sourceChannelDesc.ByteOrder,
                    ChannelId = sourceChannelDesc.ChannelId,
                    HighByte = sourceChannelDesc.HighByte,
                    SourceChannelAddress = sourceChannelDesc.SourceChannelAddress,
                    SourceChannelControllerId = sourceChannelDesc.SourceChannelControllerId,
                    SourceChannelId = sourceChannelDesc.SourceChannelId,
                    UnitByteOrder = (Configuration.Format.Protobuf.ByteOrder)sourceChannelDesc.UnitByteOrder
                };

                // The caller reads this ref to start the logged and row scroll regions.
                serSourceChannelDesc.RecordRef = blockListCommitter.WriteRecord(chDescView);
            }
            return blockListCommitter.Commit();
        }
    }
}
