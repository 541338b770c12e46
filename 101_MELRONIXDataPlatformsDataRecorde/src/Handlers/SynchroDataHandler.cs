/*
 * Turns a synchro data packet into SQL Race values for one data source and session. It gets the
 * packet's parameter identifiers, from its data format id through the data format info provider or
 * from the identifiers the packet carries, looks up a Synchro channel for each in the session
 * config, and passes identifiers and channel ids to the synchro mapper. A packet with neither
 * source is rejected, and an empty list or any missing channel gives a retry result.
 */
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Handlers;

internal class SynchroDataHandler : ISynchroDataPacketHandler
{
    private readonly ISqlRaceSessionConfig sqlRaceSessionConfig;

    private readonly IDataFormatInfoProvider dataFormatInfoProvider;
    private readonly ISynchroPacketToSqlRaceSynchroMapper synchroMapper;

    public SynchroDataHandler(
        ISqlRaceSessionConfig sqlRaceSessionConfig,
        IDataFormatInfoProvider dataFormatInfoProvider,
        ISynchroPacketToSqlRaceSynchroMapper synchroMapper)
    {
        this.sqlRaceSessionConfig = sqlRaceSessionConfig;
        this.dataFormatInfoProvider = dataFormatInfoProvider;
        this.synchroMapper = synchroMapper;
    }

    public PacketContainerHandleResult Handle(string dataSource, string sessionKey, SynchroData packet)
    {
        IReadOnlyList<string> allKnownIdentifiers;
        // The data format id wins over packet identifiers whenever it is present.
        if (packet is { HasDataFormatId: true, DataFormatId: not null })
        {
            allKnownIdentifiers = this.dataFormatInfoProvider.GetParametersList(dataSource, packet.DataFormatId.Value);
        }
        else if (packet.ParameterIdentifiers != null)
        {
            allKnownIdentifiers = packet.ParameterIdentifiers;
        }
        else
        {
            return new PacketContainerHandleResult(dataSource, sessionKey, HandleResultType.RejectedResult);
        }

        var allKnownChannelIds = new List<uint>(allKnownIdentifiers.Count);

        // No identifiers means a retry, not an empty success.
        if (allKnownIdentifiers.Count == 0)
        {
            return new PacketContainerHandleResult(dataSource, sessionKey, HandleResultType.RetryResult);
        }

        foreach (var identifier in allKnownIdentifiers)
        {
            // Channels are looked up with interval 0 and ValueItemType.Synchro; one missing
            // channel returns RetryResult for the whole packet, so nothing is mapped from a partly
            // known packet.
            var isChannelExists = this.sqlRaceSessionConfig.TryGetChannel((dataSource, sessionKey, identifier, 0u, ValueItemType.Synchro), out var channel);

            if (!isChannelExists || channel == null)
            {
                return new PacketContainerHandleResult(dataSource, sessionKey, HandleResultType.RetryResult);
            }

            // The channel ids are kept in identifier order, so position i in each list refers to
            // the same parameter when the mapper pairs them.
            allKnownChannelIds.Add(channel.Id);
        }

        var convertedSqlValues = this.synchroMapper.Map(dataSource, sessionKey, packet, allKnownIdentifiers, allKnownChannelIds);

        // Synchro packets add no configuration, so the result carries an empty ConfigResult list
        // and the default ProcessingResult type.
        return new PacketContainerHandleResult(dataSource, sessionKey, new List<ConfigResult>(), convertedSqlValues);
    }
}
