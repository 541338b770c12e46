/*
 * Declares a disposable buffer that collects packets and hands them back to be retried.
 */
using System;
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions.Buffers
{
    public interface IRetryBuffer<T> : IDisposable
    {
        IReadOnlyList<T> GetRetryPackets();
        void AddPacket(T packet);
    }
}
