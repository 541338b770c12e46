/*
 * Declares a disposable store of scalar channel bytes keyed by uint channel id. It exposes its
 * definition and cells, and offers add, read, sample-count, data-length check and
 * channel-membership operations.
 */
using System.Collections.Generic;
namespace PRIDETIX.SqlRace.Domain.Infrastructure.ScalarData
{
    internal interface IScalarDataStore: System.IDisposable
    {

        ScalarDataDefinition Definition { get; }

        IList<ScalarDataCell> ScalarDataCells { get; }

        void Add(uint channelId, byte[] data);

        byte[] GetChannelData(uint channelId);

        long GetSampleCount();

        bool ValidateDataLength(long timestamp, int dataLength);

        bool ContainsChannel(uint firstChannelId);
    }
}
