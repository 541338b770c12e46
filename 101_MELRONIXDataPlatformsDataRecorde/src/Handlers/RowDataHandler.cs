/*
 * Turns a row data packet into SQL Race values for one data source and session. It gets the
 * packet's parameter identifiers, either from its data format id through the data format info
 * provider or from the identifiers the packet carries, then looks up a Row channel for each one in
 * the session config and passes both lists to the row mapper. A packet with neither source is
 * rejected, and an empty identifier list or a missing channel gives a retry result.
 */
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Handlers;

internal class RowDataHandler : IRowDataPacketHandler
{
    private readonly IDataFormatInfoProvider dataFormatInfoProvider;

    private readonly ISqlRaceSessionConfig sqlRaceSessionConfig;

    private readonly IRowPacketToSqlRaceParameterMapper rowMapper;

    public RowDataHandler(
        ISqlRaceSessionConfig sqlRaceSessionConfig,
        IDataFormatInfoProvider dataFormatInfoProvider,
        IRowPacketToSqlRaceParameterMapper rowMapper)
    {
        this.sqlRaceSessionConfig = sqlRaceSessionConfig;
        this.dataFormatInfoProvider = dataFormatInfoProvider;
        this.rowMapper = rowMapper;
    }

    public PacketContainerHandleResult Handle(string dataSource, string sessionKey, RowData packet)
    {
        IReadOnlyList<string> allKnownIdentifiers;
        // A data format id takes precedence over identifiers carried in the packet, even when both
        // are present.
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

        // An empty identifier list yields RetryResult rather than an empty successful result.
        if (allKnownIdentifiers.Count == 0)
        {
            return new PacketContainerHandleResult(dataSource, sessionKey, HandleResultType.RetryResult);
        }

        var allKnownChannelIds = new List<uint>(allKnownIdentifiers.Count);

        foreach (var identifier in allKnownIdentifiers)
        {
            // Row channels are looked up with interval 0 and ValueItemType.Row; the first
            // identifier with no channel ends the loop with RetryResult and discards the ids
            // gathered so far.
            var isChannelExists = this.sqlRaceSessionConfig.TryGetChannel((dataSource, sessionKey, identifier, 0u, ValueItemType.Row), out var channel);

            if (!isChannelExists || channel == null)
            {
                return new PacketContainerHandleResult(dataSource, sessionKey, HandleResultType.RetryResult);
            }

            // The channel ids stay index-aligned with the identifiers: for identifiers [a, b] the
            // ids end as [id of a, id of b], and the mapper receives the two lists side by side.
            allKnownChannelIds.Add(channel.Id);
        }

        var convertedSqlValues = this.rowMapper.Map(dataSource, sessionKey, packet, allKnownIdentifiers, allKnownChannelIds);

        // Row packets add no configuration, so the result carries an empty ConfigResult list and
        // the default ProcessingResult type.
        return new PacketContainerHandleResult(dataSource, sessionKey, new List<ConfigResult>(), convertedSqlValues);
    }
}
