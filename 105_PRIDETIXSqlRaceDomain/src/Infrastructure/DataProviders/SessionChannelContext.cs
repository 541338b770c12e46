using PRIDETIX.SqlRace.Common.Extensions;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

/// <summary>
/// The channel data readers and writers of one session. The primary pair reads and writes the
/// session's data where it lives (this process, a server, or a mounted source); the local pair
/// keeps data in this process (function outputs and in-memory channels). For a local session both
/// pairs are the same.
/// </summary>
internal sealed class SessionChannelContext : ISessionChannelContext
{
    private bool disposed;

    private SessionChannelContext(IMutableChannelDataReader primaryChannelDataReader, IChannelDataWriter primaryChannelDataWriter,
        IMutableChannelDataReader localChannelDataReader, IChannelDataWriter localChannelDataWriter)
    {
        PrimaryChannelDataReader = primaryChannelDataReader;
        PrimaryChannelDataWriter = primaryChannelDataWriter;
        LocalChannelDataReader = localChannelDataReader;
        LocalChannelDataWriter = localChannelDataWriter;
    }

    public IMutableChannelDataReader LocalChannelDataReader { get; }

    public IChannelDataWriter LocalChannelDataWriter { get; }

    public IMutableChannelDataReader PrimaryChannelDataReader { get; }

    public IChannelDataWriter PrimaryChannelDataWriter { get; }

    /// <summary>
    /// A session whose data is read and written in this process.
    /// </summary>
    public static SessionChannelContext CreateLocalPrimary(IMutableChannelDataReader channelDataReader, IChannelDataWriter channelDataWriter)
    {
        return new SessionChannelContext(channelDataReader, channelDataWriter, channelDataReader, channelDataWriter);
    }

    /// <summary>
    /// A session whose data is read and written on a server only.
    /// </summary>
    public static SessionChannelContext CreateRemotePrimary(IMutableChannelDataReader remoteChannelDataReader, IChannelDataWriter remoteChannelDataWriter)
    {
        return new SessionChannelContext(remoteChannelDataReader, remoteChannelDataWriter, remoteChannelDataReader, remoteChannelDataWriter);
    }

    /// <summary>
    /// A session on a server whose function outputs are kept in this process.
    /// </summary>
    public static SessionChannelContext CreateRemote(IMutableChannelDataReader remoteChannelDataReader, IChannelDataWriter remoteChannelDataWriter,
        IMutableChannelDataReader inMemoryChannelDataReader, IChannelDataWriter inMemoryChannelDataWriter)
    {
        return new SessionChannelContext(remoteChannelDataReader, remoteChannelDataWriter, inMemoryChannelDataReader, inMemoryChannelDataWriter);
    }

    /// <summary>
    /// A mounted session: its data is read from the mounted source, and what is written goes to memory.
    /// </summary>
    public static SessionChannelContext CreateMounted(IMutableChannelDataReader mountedChannelDataReader,
        IMutableChannelDataReader inMemoryChannelDataReader, IChannelDataWriter inMemoryChannelDataWriter)
    {
        return new SessionChannelContext(mountedChannelDataReader, inMemoryChannelDataWriter, inMemoryChannelDataReader, inMemoryChannelDataWriter);
    }

    public void AddChannel(IChannel channel)
    {
        PrimaryChannelDataReader.AddChannel(channel);
    }

    /// <summary>
    /// Function output channels are computed and kept in this process.
    /// </summary>
    public void AddFunctionChannel(IChannel channel)
    {
        LocalChannelDataReader.AddChannel(channel);
    }

    public void Dispose()
    {
        if (disposed)
        {
            return;
        }

        disposed = true;
        PrimaryChannelDataWriter.SafeDispose();
        PrimaryChannelDataReader.SafeDispose();
        if (!ReferenceEquals(LocalChannelDataWriter, PrimaryChannelDataWriter))
        {
            LocalChannelDataWriter.SafeDispose();
        }

        if (!ReferenceEquals(LocalChannelDataReader, PrimaryChannelDataReader))
        {
            LocalChannelDataReader.SafeDispose();
        }
    }
}
