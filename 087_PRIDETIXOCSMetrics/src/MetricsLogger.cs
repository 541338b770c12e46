/*
 * Queues metrics in a circular buffer and sends them in UDP batches from a background thread.
 * Initialize builds the buffer, channel and sender thread, and the log overloads do nothing until
 * then. Each call stamps the metric with PreciseTimeFunctions time when none is given, wraps each
 * value in a one-element list and goes through AddToBuffer. The first AddToBuffer call starts the
 * sender, which every 10 ms takes everything queued under MetricsBufferLocker and passes it to
 * MetricsBatchProcessor in chunks of batchSize. StopLogging ends the sender loop and makes later
 * log calls no-ops.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

namespace PRIDETIX.OCS.Metrics
{
    public static class MetricsLogger
    {
        /// <summary>
        /// Capacity of the circular buffer, counted in metrics.
        /// </summary>
        private const int CircularBufferSize = 50000;
        private const int ProcessCircularBufferSleepTime = 10;
        /// <summary>
        /// Maximum metrics per serialized datagram; for example 1200 queued metrics are sent as
        /// 500, 500 and 200.
        /// </summary>
        private const int MessageBatchSize = 500;

        private static IUdpChannel udpSenderChannel;
        private static readonly object MetricsBufferLocker = new object();
        private static Thread sender;
        /// <summary>
        /// True while the sender loop should run; it also records that the thread was started, so
        /// AddToBuffer starts it only once.
        /// </summary>
        private static bool isRunning = false;
        /// <summary>
        /// Guards Initialize against a second call and makes every log call return early while
        /// false.
        /// </summary>
        private static bool isInitialized;
        private static int batchSize;

        private static CircularBuffer<MetricsBase> circularBuffer;

        public static void Initialize(IPEndPoint endPoint)
        {
            if (isInitialized)
                return;
            circularBuffer = new CircularBuffer<MetricsBase>(CircularBufferSize, true);
            batchSize = MessageBatchSize;
            udpSenderChannel = new UdpChannel(endPoint);
            // Background, so it does not keep the process alive; created here but started by the
            // first AddToBuffer call.
            sender = new Thread(ProcessCircularBuffer) { IsBackground = true };
            isRunning = false;
            isInitialized = true;
        }

        /// <summary>
        /// Sets isRunning to true, so AddToBuffer never starts a sender thread; circularBuffer and
        /// sender are left as they are.
        /// </summary>
        internal static void TestInitialize(IUdpChannel channel, int maximumBatchSize)
        {
            udpSenderChannel = channel;
            isRunning = true;
            isInitialized = true;
            batchSize = maximumBatchSize;
        }

        /// <summary>
        /// The sender loop exits at its next check, so metrics still in the buffer stay unsent, and
        /// Flush returns at once afterwards.
        /// </summary>
        public static void StopLogging()
        {
            isRunning = false;
            isInitialized = false;
        }

        public static void LogData(string name, string description, List<string> groups, string units, double value)
        {
            if (!isInitialized)
                return;
            // Nanoseconds since local midnight, taken at the moment of the call.
            var time = PreciseTimeFunctions.GetTimeInNanoSeconds();
            CreateMetricParameterAndAddToBuffer(new List<long> { time }, name, description, groups, units, new List<double> { value });
        }

        public static void LogData(string name, string description, string group, string units, double value)
        {
            if (!isInitialized)
                return;
            var time = PreciseTimeFunctions.GetTimeInNanoSeconds();
            // The single group is wrapped in a list, so it serializes the same way as the list
            // overloads.
            CreateMetricParameterAndAddToBuffer(new List<long> { time }, name, description, new List<string> { group }, units, new List<double> { value });
        }

        public static void LogData(long timeStamp, string name, string description, string group, string units, double value)
        {
            if (!isInitialized)
                return;
            CreateMetricParameterAndAddToBuffer(new List<long> { timeStamp }, name, description, new List<string>{group}, units, new List<double> { value });
        }

        public static void LogData(long timeStamp, string name, string description, List<string> groups, string units, double value)
        {
            if (!isInitialized)
                return;
            CreateMetricParameterAndAddToBuffer(new List<long> { timeStamp }, name, description, groups, units, new List<double> { value });
        }

        /// <summary>
        /// Missing event values default to 0.0, so every event carries exactly three values.
        /// </summary>
        public static void LogEvent(string text, string description, MetricEventType eventType, double value)
        {
            LogEvent(text, description, eventType, value, 0.0, 0.0);
        }

        public static void LogEvent(string text, string description, MetricEventType eventType, double value1, double value2)
        {
            LogEvent(text, description, eventType, value1, value2, 0.0);
        }

        public static void LogEvent(string text, string description, MetricEventType eventType, double value1, double value2, double value3)
        {
            if (!isInitialized)
                return;
            long time = PreciseTimeFunctions.GetTimeInNanoSeconds();
            CreateMetricEventAndAddToBuffer(time, text, description, eventType, new List<double> { value1 }, new List<double> { value2 }, new List<double> { value3 });
        }

        public static void LogEvent(long timeStamp, string text, string description, MetricEventType eventType, double value)
        {
            LogEvent(timeStamp, text, description, eventType, value, 0.0, 0.0);
        }

        public static void LogEvent(long timeStamp, string text, string description, MetricEventType eventType, double value1, double value2)
        {
            LogEvent(timeStamp, text, description, eventType, value1, value2, 0.0);
        }

        public static void LogEvent(long timeStamp, string text, string description, MetricEventType eventType, double value1, double value2, double value3)
        {
            if (!isInitialized)
                return;
            CreateMetricEventAndAddToBuffer(timeStamp, text, description, eventType, new List<double>{value1}, new List<double> { value2 }, new List<double> { value3 });
        }

        private static void CreateMetricParameterAndAddToBuffer(List<long> timeStamps, string name, string description, List<string> groups, string units, List<double> values)
        {
            AddToBuffer(new MetricsParameter(timeStamps, name, description, groups, units, values));
        }

        private static void CreateMetricEventAndAddToBuffer(long timeStamp, string text, string description, MetricEventType eventType, List<double> values1, List<double> values2, List<double> values3)
        {
            AddToBuffer(new MetricsEvent(new List<long> {timeStamp}, text, description, eventType, values1, values2, values3));
        }

        private static void AddToBuffer(MetricsBase metricsBase)
        {
            // Put and the start check share one lock, so two callers cannot both see isRunning
            // false and start the thread twice.
            lock (MetricsBufferLocker)
            {
                circularBuffer.Put(metricsBase);
                if (!isRunning)
                {
                    isRunning = true;
                    sender.Start();
                }
            }
        }

        private static void ProcessCircularBuffer()
        {
            while (isRunning)
            {
                // This Size read only decides whether to take the lock; the Size passed to Get is
                // read inside the lock, so metrics added in between are included.
                if (circularBuffer.Size > 0)
                {
                    List<MetricsBase> v;
                    lock (MetricsBufferLocker)
                    {
                        // ToList materializes the taken metrics, so serializing and sending run
                        // after the lock is released and logging callers do not wait on network
                        // I/O.
                        v = circularBuffer.Get(circularBuffer.Size).ToList();
                    }
                    MetricsBatchProcessor.ProcessBatch(udpSenderChannel, v, batchSize);
                }
                // A 10 ms pause between passes; metrics logged meanwhile go out in the next pass.
                Thread.Sleep(ProcessCircularBufferSleepTime);
            }
        }

        /// <summary>
        /// Waits until the buffer is empty or the sender has stopped, which only means the sender
        /// has taken every metric, not that each packet has gone out.
        /// </summary>
        public static void Flush()
        {
            // Polls every millisecond and returns at once when the sender was never started or has
            // been stopped.
            while (isRunning && circularBuffer.Size > 0)
            {
                Thread.Sleep(1);
            }
        }
    }
}
