/*
 * A synchro data provider that adds data from raw fields or from a SynchroDataBurst. Each add
 * reports an end timestamp, and synchro channels can be looked up by id.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Synchro;
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

internal interface ISynchroDataProvider : IDataProvider, IDisposable
{
    bool TryAddSynchroData(long timestamp, uint channelId, byte sequenceNumber, uint deltaScale, byte[] data, out long endTimestamp);

    bool TryAddSynchroData(uint channelId, SynchroDataBurst synchroDataBurst, out long endTimestamp);

    ISynchroChannel GetSynchroChannel(uint channelId);
}
