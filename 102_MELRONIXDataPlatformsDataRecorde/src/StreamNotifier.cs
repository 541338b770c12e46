/*
 * Raises NewStreamDetected once per distinct stream name among packets passed to Handle, carrying
 * the stream, submit time, packet type and id of the first packet seen.
 */
using System;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Contracts;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;

internal class StreamNotifier : IStreamNotifier, IHandler<IReceivedPacketDto>
{

    private readonly HashSet<string> knownStreams = [];

    public event EventHandler<NewStreamEventArgs> NewStreamDetected;

    public void Handle(IReceivedPacketDto obj)
    {
        // HashSet.Add returns false for a stored name, so later packets on a known stream stop
        // here.
        if (!knownStreams.Add(obj.Stream))
        {
            return;
        }

        NewStreamDetected?.Invoke(this, new NewStreamEventArgs(obj.Stream, obj.SubmitTime, obj.Packet.Type, obj.Packet.Id));
    }
}
