using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Handlers;

/// <summary>
/// Periodic counterpart of the row handler: each parameter resolves to its periodic channel of the
/// packet's interval. One unresolved identifier turns the whole packet into a retry.
/// </summary>
internal class PeriodicDataHandler : IDataPacketHandler<PeriodicData>
{
    private readonly ISqlRaceSessionConfig sqlRaceSessionConfig;
    private readonly IDataFormatInfoProvider dataFormatInfoProvider;
    private readonly IPeriodicPacketToSqlRaceParameterMapper periodicMapper;
    private readonly ILogger logger;

    public PeriodicDataHandler(ISqlRaceSessionConfig sqlRaceSessionConfig, IDataFormatInfoProvider dataFormatInfoProvider,
        IPeriodicPacketToSqlRaceParameterMapper periodicMapper, ILogger logger)
    {
        this.sqlRaceSessionConfig = sqlRaceSessionConfig;
        this.dataFormatInfoProvider = dataFormatInfoProvider;
        this.periodicMapper = periodicMapper;
        this.logger = logger;
    }

    public PacketContainerHandleResult Handle(string dataSource, string sessionKey, PeriodicData packet)
    {
        IReadOnlyList<string> allKnownIdentifiers;
        // A data format id takes precedence over identifiers that are carried in the packet.
        if (packet is { HasDataFormatId: true, DataFormatId: not null })
        {
            allKnownIdentifiers = dataFormatInfoProvider.GetParametersList(dataSource, packet.DataFormatId.Value);
        }
        else if (packet.ParameterIdentifiers != null)
        {
            allKnownIdentifiers = packet.ParameterIdentifiers;
        }
        else
        {
            // A packet with neither a data format id nor identifiers is rejected, not retried.
            return new PacketContainerHandleResult(dataSource, sessionKey, HandleResultType.RejectedResult);
        }

        // An empty list from either source is retried rather than rejected.
        if (allKnownIdentifiers.Count == 0)
        {
            return new PacketContainerHandleResult(dataSource, sessionKey, HandleResultType.RetryResult);
        }

        // Channel ids are kept in the order of the identifiers, index for index, and both lists
        // are passed to the mapper.
        var allKnownChannelIds = new List<uint>(allKnownIdentifiers.Count);
        foreach (var identifier in allKnownIdentifiers)
        {
            // The lookup key includes the interval, so the same identifier at another interval is
            // a different channel. A null channel counts as missing.
            if (!sqlRaceSessionConfig.TryGetChannel((dataSource, sessionKey, identifier, packet.Interval, ValueItemType.Periodic), out var channel) || channel == null)
            {
                logger.Debug($"No periodic channel of interval {packet.Interval} for {identifier} yet; the packet is retried.");
                // The first missing channel stops the packet. No partial packet is mapped, and the
                // whole packet comes back later.
                return new PacketContainerHandleResult(dataSource, sessionKey, HandleResultType.RetryResult);
            }

            allKnownChannelIds.Add(channel.Id);
        }

        var convertedSqlValues = periodicMapper.Map(dataSource, sessionKey, packet, allKnownIdentifiers, allKnownChannelIds);
        return new PacketContainerHandleResult(dataSource, sessionKey, new List<ConfigResult>(), convertedSqlValues);
    }
}
