using System.Collections.Generic;

namespace PRIDETIX.OCS.Metrics
{
    /// <summary>
    /// Splits a list into packets of at most batchSize metrics each, so one datagram stays bounded.
    /// </summary>
    internal class MetricsBatchProcessor
    {
        /// <summary>
        /// Process a batch of metrics.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="metricBatch">The metric batch.</param>
        /// <param name="batchSize">Size of the batch.</param>
        public static void ProcessBatch(IUdpChannel channel, List<MetricsBase> metricBatch, int batchSize)
        {
            // Reused for every chunk; Serialize reads it before Clear, so the same buffer serves
            // each packet.
            var messageList = new List<MetricsBase>(batchSize);
            foreach (var currmsg in metricBatch)
            {
                messageList.Add(currmsg);
                // With batchSize 500 and 1203 metrics this sends 500, 500, then 203 after the
                // loop.
                if (messageList.Count == batchSize)
                {
                    byte[] data = MetricsSerializer.Serialize(messageList);
                    channel.SendData(data);
                    messageList.Clear();
                }
            }

            // Send the remaining messages
            if (messageList.Count > 0)
            {
                var data = MetricsSerializer.Serialize(messageList);
                channel.SendData(data);
                messageList.Clear();
            }
        }
    }
}
