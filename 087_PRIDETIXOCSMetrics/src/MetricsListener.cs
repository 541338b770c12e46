/*
 * Receives serialized metric batches over UDP, decodes them and passes each metric to
 * caller-supplied callbacks on a background thread. StartListening creates two buffers, the
 * channel and the worker thread, then registers ProcessData. ProcessData deserializes each
 * datagram, starts the worker on the first datagram that decodes, and appends to the front buffer
 * under MetricsBufferLocker. ProcessBuffer swaps the front and back lists under the same lock and
 * dispatches the back list outside it, so receiving waits only for the swap. Parameters go to the
 * data callback and events to the event callback, using element 0 of each list, which is the
 * single entry the deserializer gives every metric.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace PRIDETIX.OCS.Metrics
{
    public static class MetricsListener
    {
        private static UdpChannel udpReceiverChannel;
        private static readonly object MetricsBufferLocker = new object();

        /// <summary>
        /// Initial capacity of both buffers; ProcessBuffer also shrinks the drained list back to
        /// this capacity.
        /// </summary>
        private static int bufferSize = 50000;

        public delegate void ProcessMetricsData(long timeStamp, string name, string description, List<string> groups, string units, double value);

        public delegate void ProcessMetricsEventFunc(long timeStamp, MetricEventType eventType, string text, string description, double value1, double value2, double value3);

        /// <summary>
        /// Makes a repeated StartListening call do nothing, and keeps ProcessBuffer's loop running
        /// until StopListening clears it.
        /// </summary>
        private static bool startedListening = false;

        private static ProcessMetricsData processDataFunc;
        private static ProcessMetricsEventFunc processEventFunc;
        /// <summary>
        /// The list ProcessData fills; receivedMessages2 is the one ProcessBuffer drains, and the
        /// two are swapped under MetricsBufferLocker.
        /// </summary>
        private static List<MetricsBase> receivedMessages1;
        private static List<MetricsBase> receivedMessages2;
        /// <summary>
        /// Set once the worker thread has been started by the first datagram that deserializes.
        /// </summary>
        private static bool startedProcessing;
        private static Thread processor;

        /// <summary>
        /// Sum of the byte lengths of datagrams that deserialized; reset to zero on start and on
        /// stop.
        /// </summary>
        public static long TotalDataReceived
        {
            get;
            private set;
        }


        public static void StartListening(IPEndPoint endPoint, ProcessMetricsData processMetricsDataFunc, ProcessMetricsEventFunc processMetricsEventFunc)
        {
            if (!startedListening)
            {
                receivedMessages1 = new List<MetricsBase>(bufferSize);
                receivedMessages2 = new List<MetricsBase>(bufferSize);

                udpReceiverChannel = new UdpChannel(endPoint);
                processDataFunc = processMetricsDataFunc;
                processEventFunc = processMetricsEventFunc;
                startedListening = true;
                TotalDataReceived = 0;
                // Created here but started only by ProcessData, so no worker runs until valid data
                // arrives.
                processor = new Thread(ProcessBuffer)
                {
                    IsBackground = true
                };
                // Registered last, so the buffers, callbacks and thread all exist before any data
                // can arrive.
                udpReceiverChannel.StartListening(ProcessData);
            }
        }

        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="data">The data.</param>
        private static void ProcessData(byte[] data)
        {
            List<MetricsBase> metricsReceived;
            try
            {
                // Malformed datagrams raise InvalidDataException from the length checks in the
                // serializer and stream helpers; they are dropped, neither counted nor queued.
                metricsReceived = MetricsSerializer.Deserialize(data);
            }
            catch (InvalidDataException)
            {
                return;
            }
            if (!startedProcessing)
            {
                processor.Start();
                startedProcessing = true;
            }

            // The byte count and the append share the lock with the swap, so each datagram's
            // metrics land wholly in one list.
            lock (MetricsBufferLocker)
            {
                TotalDataReceived += data.Length;
                receivedMessages1.AddRange(metricsReceived);
            }
        }

        public static void StopListening()
        {
            udpReceiverChannel.StopListening();
            startedListening = false;
            startedProcessing = false;
            TotalDataReceived = 0;
        }

        private static void ProcessBuffer()
        {
            // StopListening clears the flag, and it is checked once per pass, so the current pass
            // finishes first.
            while (startedListening)
            {
                lock (MetricsBufferLocker)
                {
                    // After the swap new data goes into the emptied list, while this thread reads
                    // the filled one without holding the lock.
                    var tmp = receivedMessages2;
                    receivedMessages2 = receivedMessages1;
                    receivedMessages1 = tmp;
                }

                foreach (var metric in receivedMessages2)
                {
                    // Metrics of any other type are skipped.
                    if (metric is MetricsParameter)
                    {
                        var mp = metric as MetricsParameter;
                        processDataFunc(mp.TimeStamps[0], mp.Text, mp.Description, mp.Groups, mp.Units, mp.Values[0]);
                    }
                    else if (metric is MetricsEvent)
                    {
                        var me = metric as MetricsEvent;
                        processEventFunc(me.TimeStamps[0], me.EventType, me.Text, me.Description, me.Values[0], me.Values2[0], me.Values3[0]);
                    }
                }

                // Setting Capacity after Clear keeps a burst that grew the list from keeping its
                // larger array; Clear makes Count zero, so the assignment is always allowed.
                receivedMessages2.Clear();
                receivedMessages2.Capacity = bufferSize;
                // A 5 ms pause between swaps; metrics arriving meanwhile collect in the front list
                // for the next pass.
                Thread.Sleep(5);
            }
        }
    }
}
