/*
 * Listens for TCP clients on every interface at the given port, accepting them on a background
 * task and serving each one on its own thread. AddToQueue puts samples on one shared
 * BlockingCollection, but only while a client is connected. Every handler consumes from that
 * collection, so each sample goes to a single client. A sample is framed as a 4-byte sample count,
 * channel id and name length, then the UTF-8 parameter name, then the raw timestamp and data
 * arrays, using BitConverter's machine byte order.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Publish
{
    internal class TcpServer
    {
        /// <summary>
        /// The shared queue, which also serves as the lock for the client counter.
        /// </summary>
        private readonly BlockingCollection<CacheSample> sampleCollections = new BlockingCollection<CacheSample>();
        private readonly bool isRunning;
        private volatile bool isClientConnected;
        private int connectedClients;
        private readonly TcpListener server;

        public TcpServer(int port)
        {
            server = new TcpListener(IPAddress.Any, port);
            server.Start();
            isRunning = true;
            // The accept loop runs on a thread-pool task, so the constructor returns once the
            // listener has started.
            Task.Run(() => LoopClients());
        }

        public void AddToQueue(CacheSample sample)
        {
            // Samples offered while no client is connected are dropped, not queued.
            if (isClientConnected)
            {
                sampleCollections.Add(sample);
            }
        }

        public void HandleClient(object obj)
        {
            TcpClient client = (TcpClient)obj;
            NetworkStream stream = client.GetStream();
            // The counter and the flag change under the same lock as the decrement in the catch
            // below, so the two stay consistent.
            lock (sampleCollections)
            {
                connectedClients++;
                isClientConnected = true;
            }
            Console.WriteLine("Client connected");

            while (isClientConnected)
            {
                // GetConsumingEnumerable blocks until items arrive, and handlers on different
                // threads compete for each one.
                foreach (CacheSample sampleCollection in sampleCollections.GetConsumingEnumerable())
                {
                    try
                    {
                        // Size sets how many elements are taken from both the Timestamp and Data
                        // arrays.
                        int sampleNumber = (int) sampleCollection.Size;
                        byte[] sizeBytes              = BitConverter.GetBytes(sampleNumber);
                        byte[] channelIdBytes         = BitConverter.GetBytes(sampleCollection.ChannelId);
                        byte[] parameterNameBytes     = Encoding.UTF8.GetBytes(sampleCollection.ParameterIdentifier);
                        byte[] parameterNameSizeBytes = BitConverter.GetBytes(parameterNameBytes.Length);
                        stream.Write(sizeBytes, 0, 4);
                        stream.Write(channelIdBytes, 0, 4);
                        stream.Write(parameterNameSizeBytes, 0, 4);
                        stream.Write(parameterNameBytes, 0, parameterNameBytes.Length);

                        // Need to copy the memory here to ensure we dont mess with the original buffer.
                        // There could be optimizations here by writing the data to the buffer in two chunks when close to buffer end.
                        byte[] timestampBuffer = GetBytes(sampleCollection.Timestamp, 0, sampleNumber);
                        stream.Write(timestampBuffer, 0, timestampBuffer.Length);
                    
                        byte[] dataBuffer = GetBytes(sampleCollection.Data, 0, sampleNumber);
                        stream.Write(dataBuffer, 0, dataBuffer.Length);
                    }
                    catch (Exception e)
                    {
                        // On a write error the thread ends, and once no client remains connected
                        // new samples are no longer queued.
                        lock (sampleCollections)
                        {
                            // When the last client disconnects the flag drops to false, and
                            // AddToQueue stops queueing. The sample being written when the failure
                            // happened has already left the queue.
                            isClientConnected = --connectedClients > 0;
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// isRunning is readonly and set true in the constructor, so this loop never stops.
        /// Exceptions from accepting a client are caught and the loop carries on.
        /// </summary>
        public void LoopClients()
        {
            while (isRunning)
            {
                try
                {
                // wait for client connection
                TcpClient newClient = server.AcceptTcpClient();

                // client found.
                // create a thread to handle communication
                Thread t = new Thread(HandleClient);
                t.Start(newClient);
                }
                catch (Exception e)
                {
                }
            }
        }
        
        /// <summary>
        /// Copies length elements into a new byte array sized by element size. For example, 3 longs
        /// give 24 bytes. Buffer.BlockCopy counts offset in bytes, not elements.
        /// </summary>
        private static byte[] GetBytes<T>(T[] values, int offset, int length)
        {
            var bytes = new byte[length * Marshal.SizeOf(typeof(T))];
            Buffer.BlockCopy(values, offset, bytes, 0, bytes.Length);
            return bytes;
        }
    }
}
