/*
 * A channel reader that also accepts new channels and a coverage cursor, and is disposable.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

internal interface IMutableChannelDataReader : IChannelDataReader, IDisposable
{
    void AddChannel(IChannel channel);

    void SetCoverageCursor(long coverageCursor);
}
