/*
 * Wraps a connected ClientWebSocket as a stream session. ReadAsync gathers one whole binary
 * message, LZ4-decodes it and parses it as a StreamDataBurst, while SubscribeAsync and CloseAsync
 * send a protobuf request or the close frame. One semaphore serialises receives and another
 * serialises sends, because the frame and decode buffers are reused across calls and the socket
 * allows one pending receive and one pending send at a time. Both buffers start at 64 KiB, only
 * grow, and double up to 64 MiB.
 */
using System;
using System.Buffers;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using K4os.Compression.LZ4;
using SELNEVO.RTA.Model.Net.Stream;

namespace SELNEVO.RTA.API
{
    internal class WebSocketRTAStreamSession : IRTAStreamSession
    {
        private const int MaxMessageSize = 64 * 1024 * 1024;
        private const int InitialFrameBufferSize = 64 * 1024;
        private readonly ClientWebSocket socket;
        private bool disposed = false;

        private readonly SemaphoreSlim rxMutux = new SemaphoreSlim(1);
        private readonly SemaphoreSlim txMutux = new SemaphoreSlim(1);
        
        private byte[] frameBuffer = new byte[InitialFrameBufferSize];
        private byte[] decodeBuffer = new byte[InitialFrameBufferSize];

        internal WebSocketRTAStreamSession(ClientWebSocket socket)
        {
            this.socket = socket;
        }

        /// <summary>
        /// Any state other than Closed is aborted, so disposing mid-stream drops the connection
        /// without a close handshake; the disposed flag makes repeat calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if(!disposed)
            {
                disposed = true;
                if (socket.State != WebSocketState.Closed)
                {
                    socket.Abort();
                }

                socket.Dispose();
            }
        }

        /// <summary>
        /// Returns null when the server closes normally; any other close status throws
        /// RTAWebSocketServerException.
        /// </summary>
        public async Task<StreamDataBurst> ReadAsync(CancellationToken cancellationToken)
        {
            await rxMutux.WaitAsync(cancellationToken).ConfigureAwait(false);

            try
            {
                // Read the full frame into memory
                int nextOffset = 0;
                bool eof = false;
                while (!eof)
                {
                    var result = await this.socket.ReceiveAsync(new ArraySegment<byte>(frameBuffer, nextOffset, frameBuffer.Length - nextOffset), cancellationToken).ConfigureAwait(false);
                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                        throw new RTADataException("Expected Binary message; received Text");
                    }

                    // The final frame.
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        // A close without a status becomes Empty, which is not NormalClosure and
                        // so throws.
                        var status = result.CloseStatus ?? WebSocketCloseStatus.Empty;
                        if (status != WebSocketCloseStatus.NormalClosure)
                        {
                            throw new RTAWebSocketServerException(status, result.CloseStatusDescription);
                        }

                        // Ultimately return null to indicate the close.
                        return null;
                    }

                    nextOffset += result.Count;
                    eof = result.EndOfMessage;

                    // The buffer grows only when it is full and the message is not finished; e.g.
                    // a 100 KiB message fills 64 KiB, the buffer becomes 128 KiB with the first 64
                    // KiB copied over, and the next receive continues at offset 65536.
                    if (!eof && nextOffset == frameBuffer.Length)
                    {
                        if (frameBuffer.Length >= MaxMessageSize)
                            throw new RTADataException($"Message size > {MaxMessageSize}");

                        var newFrameBuffer = new byte[Math.Min(frameBuffer.Length * 2, MaxMessageSize)];
                        Array.Copy(frameBuffer, 0, newFrameBuffer, 0, nextOffset);
                        frameBuffer = newFrameBuffer;
                    }
                }

                // Decode the frame
                while (true)
                {
                    // The decompressed size is not known in advance, so a negative result is
                    // treated as decodeBuffer being too small and decoding restarts from the frame
                    // into a buffer twice the size, up to 64 MiB; the parse is bounded by
                    // decodeResult because the buffer can be longer than the output.
                    var decodeResult = LZ4Codec.Decode(frameBuffer, 0, nextOffset, decodeBuffer, 0, decodeBuffer.Length);
                    if (decodeResult >= 0)
                        return StreamDataBurst.Parser.ParseFrom(decodeBuffer, 0, decodeResult);

                    if (decodeBuffer.Length >= MaxMessageSize)
                        throw new RTADataException($"Message size > {MaxMessageSize} bytes after decompression");

                    var newDecodeBufferSize = Math.Min(decodeBuffer.Length * 2, MaxMessageSize);
                    // Old contents are not copied, since the next pass decodes the whole frame
                    // again.
                    decodeBuffer = new byte[newDecodeBufferSize];
                }
            }
            finally
            {
                rxMutux.Release();
            }
        }
        
        public async Task SubscribeAsync(StreamSubscription subscription, CancellationToken cancellationToken)
        {
            await txMutux.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                var request = new StreamRequest
                {
                    Subscribe = subscription,
                };

                int size = request.CalculateSize();

                // Rent can return a longer array, so the write and the send both use exactly size
                // bytes.
                var bytes = ArrayPool<byte>.Shared.Rent(size);
                try
                {
                    request.WriteTo(bytes.AsSpan(0, size));

                    await socket.SendAsync(new ArraySegment<byte>(bytes, 0, size), WebSocketMessageType.Binary, true, cancellationToken);
                }
                finally
                {
                    ArrayPool<byte>.Shared.Return(bytes);
                }
            }
            finally
            {
                txMutux.Release();
            }
        }

        public async Task CloseAsync(CancellationToken cancellationToken)
        {
            await txMutux.WaitAsync(cancellationToken).ConfigureAwait(false);

            try
            {
                // Sends only the close frame under the send semaphore, so it cannot interleave
                // with a subscription send; reading continues until ReadAsync sees the server's
                // close and returns null.
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                txMutux.Release();
            }
        }
    }
}
