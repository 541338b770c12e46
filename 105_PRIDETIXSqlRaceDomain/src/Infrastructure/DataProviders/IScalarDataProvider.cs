/*
 * A scalar data provider: scalar values are added as raw bytes per channel and read back as a
 * ScalarDataContainer, with store listings and cell definitions.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

internal interface IScalarDataProvider : IDataProvider, IDisposable
{
    bool TryAddScalarData(uint channelId, byte[] data);

    IEnumerable<ScalarDataStoreInformation> GetScalarStores();

    PRIDETIX.SqlRace.Domain.Serialization.ScalarDataContainer GetScalarData(uint channelId);

    void AddScalarDefinition(ScalarDataCell[] scalarDataCells);
}
