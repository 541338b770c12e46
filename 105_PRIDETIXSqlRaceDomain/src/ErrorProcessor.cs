/*
 * Detects error conditions in packed multi-channel samples and publishes the matching error data
 * through the session. PrepareErrorChannelIdToParameterIdTable builds a table from channel id to
 * the error definitions whose current or logged error parameter is carried on that channel, and
 * records whether periodic or synchro channels are involved. CalculateError slices a sample buffer
 * per channel, collects the definitions of each channel whose bytes are nonzero or whose slice
 * overruns the buffer, fetches their error data at the sample timestamp and raises one event. The
 * table starts empty, so CalculateError finds nothing until the table has been prepared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    internal class ErrorProcessor
    {
        private readonly IErrorDataService errorDataService;
        private readonly Session session;
        /// <summary>
        /// PrepareErrorChannelIdToParameterIdTable swaps in a complete new dictionary rather than
        /// editing this one in place.
        /// </summary>
        private IDictionary<uint, HashSet<ErrorDefinition>> channelIdToErrorDefinitions;
        public ErrorProcessor(Session session, IErrorDataService errorDataService)
        {
            this.session = session;
            this.errorDataService = errorDataService;
            channelIdToErrorDefinitions = new Dictionary<uint, HashSet<ErrorDefinition>>();
        }

        public bool IsPeriodicChannelInvolvedInErrors { get; private set; }
        public bool IsSynchroChannelInvolvedInErrors { get; private set; }

        /// <summary>
        /// data holds the samples for channelIds packed back to back in list order, each slice
        /// being that channel's SampleSizeInBytes long.
        /// </summary>
        internal void CalculateError(long timestamp, IList<uint> channelIds, byte[] data)
        {
            // Any nonzero byte counts as an error, so an all-zero buffer returns before any
            // channel lookup.
            if (!DataContainsError(data)) return;

            var newErrors = new List<ErrorData>();
            var sampleOffset = 0;
            var errorDefnsWithErrors = new HashSet<ErrorDefinition>();
            foreach (var channelId in channelIds)
            {
                IChannel channel;
                // A channel unknown to the session is skipped before sampleOffset advances, so it
                // takes no bytes in the layout.
                if (!session.UniqueChannels.TryGetValue(channelId, out channel))
                    continue;

                var sampleLength = channel.SampleSizeInBytes;
                var offset = sampleOffset;
                // The offset advances even for channels without error definitions, keeping later
                // slices aligned; for example, sizes 2, 4 and 1 give offsets 0, 2 and 6.
                sampleOffset += sampleLength;

                HashSet<ErrorDefinition> errorDefinitions;
                if (!channelIdToErrorDefinitions.TryGetValue(channelId, out errorDefinitions))
                    continue;

                // A slice that would run past the end of data is not copied; it is treated as an
                // error for all of that channel's definitions.
                if (sampleOffset > data.Length)
                {
                    foreach (var errorDefn in errorDefinitions)
                    {
                        errorDefnsWithErrors.Add(errorDefn);
                    }
                    continue;
                }

                var sampleForEachChannel = new byte[sampleLength];
                Buffer.BlockCopy(data, offset, sampleForEachChannel, 0, sampleLength);
                if (DataContainsError(sampleForEachChannel))
                {
                    foreach (var errorDefn in errorDefinitions)
                    {
                        errorDefnsWithErrors.Add(errorDefn);
                    }
                }
            }

            // The set removes definitions shared by several channels, so each is queried once,
            // over the single-instant range from timestamp to timestamp.
            foreach (var eachError in errorDefnsWithErrors.Select(errorDefinition=>errorDataService.GetErrorData(errorDefinition, timestamp, timestamp)))
            {
                newErrors.AddRange(eachError.Select(error => error.Value));
            }

            // No event is raised when the queried definitions return no error data.
            if (newErrors.Count <= 0) return;
            session.ErrorsInternal.RaiseAndPublishErrorDataEvent(newErrors);
        }

        internal void PrepareErrorChannelIdToParameterIdTable()
        {
            if (session.SessionConfiguration == null) return;
            var errorDefinitions = session.ErrorDefinitionsInternal.ToList();
            // The rebuild is skipped when the number of definitions equals the number of channel
            // keys in the current table.
            if (errorDefinitions.Count == channelIdToErrorDefinitions.Count) return;

            var localChannelIdToErrorDefinitions = new Dictionary<uint, HashSet<ErrorDefinition>>();
            var parameterIdToParameterMap = session.ParametersFilteredByRda;

            // Definitions are grouped by identifier, so a channel receives every definition that
            // shares a parameter, not just the one being visited.
            var currentErrorIdToErrorDefnMap = new Dictionary<string, List<ErrorDefinition>>();
            var loggedErrorIdToErrorDefnMap = new Dictionary<string, List<ErrorDefinition>>();
            foreach (var errorDefinition in errorDefinitions)
            {
                if (!currentErrorIdToErrorDefnMap.ContainsKey(errorDefinition.CurrentErrorIdentifier))
                {
                    currentErrorIdToErrorDefnMap[errorDefinition.CurrentErrorIdentifier] =
                        new List<ErrorDefinition>();
                }
                currentErrorIdToErrorDefnMap[errorDefinition.CurrentErrorIdentifier].Add(errorDefinition);

                if (!loggedErrorIdToErrorDefnMap.ContainsKey(errorDefinition.LoggedErrorIdentifier))
                {
                    loggedErrorIdToErrorDefnMap[errorDefinition.LoggedErrorIdentifier] =
                        new List<ErrorDefinition>();
                }
                loggedErrorIdToErrorDefnMap[errorDefinition.LoggedErrorIdentifier].Add(errorDefinition);
            }

            foreach (var errorDefinition in session.ErrorDefinitionsInternal)
            {
                ParameterBase currentParameter;
                parameterIdToParameterMap.TryGetValue(errorDefinition.CurrentErrorIdentifier, out currentParameter);
                // A definition maps channels only if both its current and logged parameters exist
                // in ParametersFilteredByRda; when only the current one exists, its flags are
                // still updated but no channels are added.
                if (currentParameter == null) continue;

                UpdatePeriodicOrSyncroChannelFlag(currentParameter);

                ParameterBase loggedParameter;
                parameterIdToParameterMap.TryGetValue(errorDefinition.LoggedErrorIdentifier, out loggedParameter);
                if (loggedParameter == null) continue;

                UpdatePeriodicOrSyncroChannelFlag(loggedParameter);

                var currentParameterChannelMappings = currentParameter.GetChannelMappings();
                var loggedParameterChannelMappings = loggedParameter.GetChannelMappings();

                AddToSet(currentParameterChannelMappings, currentErrorIdToErrorDefnMap[errorDefinition.CurrentErrorIdentifier], ref localChannelIdToErrorDefinitions);
                AddToSet(loggedParameterChannelMappings, loggedErrorIdToErrorDefnMap[errorDefinition.LoggedErrorIdentifier], ref localChannelIdToErrorDefinitions);
            }

            // The finished table replaces the old one in a single assignment.
            channelIdToErrorDefinitions = localChannelIdToErrorDefinitions;
        }


        /// <summary>
        /// Each mapping's value is the channel id whose set receives the definitions through a
        /// union; the mapping's key is not used.
        /// </summary>
        private static void AddToSet(IEnumerable<KeyValuePair<string,uint>> parameterIdToChannelIdKeyVals, IEnumerable<ErrorDefinition> errorDefinitions, ref Dictionary<uint, HashSet<ErrorDefinition>> localChannelIdToErrorDefinitions)
        {
            foreach (var mapping in parameterIdToChannelIdKeyVals)
            {
                if (!localChannelIdToErrorDefinitions.ContainsKey(mapping.Value))
                {
                    localChannelIdToErrorDefinitions.Add(mapping.Value, new HashSet<ErrorDefinition>());
                }
                localChannelIdToErrorDefinitions[mapping.Value].UnionWith(errorDefinitions);
            }
        }

        private static bool DataContainsError(IEnumerable<byte> data)
        {
            return data.Any(eachByte => eachByte > 0);
        }

        /// <summary>
        /// The flags only ever change from false to true, and only Parameter instances are
        /// inspected; any other ParameterBase leaves them unchanged.
        /// </summary>
        private void UpdatePeriodicOrSyncroChannelFlag(ParameterBase parameter)
        {
            var synchroParameter = parameter as Parameter;
            if (synchroParameter == null) return;
            IsPeriodicChannelInvolvedInErrors = IsPeriodicChannelInvolvedInErrors ||
                                                synchroParameter.Channels.Any(channel => channel.DataSource == ChannelDataSourceType.Periodic);
            IsSynchroChannelInvolvedInErrors = IsSynchroChannelInvolvedInErrors ||
                                               synchroParameter.Channels.Any(channel => channel.DataSource == ChannelDataSourceType.Synchro);
        }
    }
}
