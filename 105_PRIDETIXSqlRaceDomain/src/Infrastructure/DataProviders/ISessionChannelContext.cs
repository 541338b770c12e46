/*
 * Pairs a reader and writer for local channel data with a reader and writer for primary channel
 * data, and registers both ordinary and function channels.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

/// <summary>
/// Write and read channel data.
/// </summary>
internal interface ISessionChannelContext : IDisposable
{
    IMutableChannelDataReader LocalChannelDataReader { get; }

    IChannelDataWriter LocalChannelDataWriter { get; }

    IMutableChannelDataReader PrimaryChannelDataReader { get; }

    IChannelDataWriter PrimaryChannelDataWriter { get; }

    void AddChannel(IChannel channel);

    void AddFunctionChannel(IChannel channel);
}
