using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions.Buffers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Handlers
{
    /// <summary>
    /// Routes each handled packet by its result: a retry waits in the retry buffer, a rejected
    /// packet is dropped, anything else goes to the committer. Configuration results come the same
    /// way; once a configuration is processed, the packets that waited for it are handed back
    /// through RetryPacketsAvailable.
    /// </summary>
    internal class ProcessedPacketContainerHandler : IProcessedPacketContainerHandler
    {
        private readonly IRetryBuffer<IPacketContainer> retryBuffer;
        private readonly ISqlRaceDataCommitterBuffer dataCommitter;

        public ProcessedPacketContainerHandler(IRetryBuffer<IPacketContainer> retryBuffer,
            IConfigurationPacketHandler configurationHandler, ISqlRaceDataCommitterBuffer dataCommitter)
        {
            this.retryBuffer = retryBuffer;
            this.dataCommitter = dataCommitter;
            configurationHandler.ConfigurationProcessed += ConfigurationHandler_ConfigurationProcessed;
        }

        public event EventHandler<IReadOnlyList<IPacketContainer>> RetryPacketsAvailable;

        public void Handle((PacketContainerHandleResult result, IPacketContainer packet) obj)
        {
            switch (obj.result.ResultType)
            {
                case HandleResultType.RetryResult:
                    retryBuffer.AddPacket(obj.packet);
                    break;
                case HandleResultType.RejectedResult:
                    break;
                default:
                    dataCommitter.Handle(obj.result);
                    break;
            }
        }

        private void ConfigurationHandler_ConfigurationProcessed(object sender, ConfigurationProcessedEventArgs e)
        {
            Handle((e.PacketContainerHandleResult, e.PacketContainer));
            if (e.PacketContainerHandleResult.ResultType != HandleResultType.ProcessingResult)
            {
                return;
            }

            var retryPackets = retryBuffer.GetRetryPackets();
            if (retryPackets.Count > 0)
            {
                RetryPacketsAvailable?.Invoke(this, retryPackets);
            }
        }
    }
}
