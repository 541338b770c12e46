using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;

namespace ZenteRix.Tests.P102
{
    /// <summary>
    /// The reader's output end: collects the containers the feeder hands over.
    /// </summary>
    internal sealed class CollectingHandler : IPacketContainerHandler
    {
        public ConcurrentQueue<IPacketContainer> Containers { get; } = new();

        public bool Disposed { get; private set; }

        public void Handle(IPacketContainer packetContainer) => Containers.Enqueue(packetContainer);

        public void Dispose() => Disposed = true;

        public List<IPacketContainer> WaitFor(int count, int timeoutMilliseconds = 10000)
        {
            SpinWait.SpinUntil(() => Containers.Count >= count, timeoutMilliseconds);
            return Containers.ToList();
        }
    }
}
