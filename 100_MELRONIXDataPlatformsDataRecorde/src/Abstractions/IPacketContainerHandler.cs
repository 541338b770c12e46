/*
 * Declares a disposable consumer that receives packet containers one at a time.
 */
using System;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions
{
    public interface IPacketContainerHandler : IDisposable
    {
        void Handle(IPacketContainer packetContainer);
    }
}
