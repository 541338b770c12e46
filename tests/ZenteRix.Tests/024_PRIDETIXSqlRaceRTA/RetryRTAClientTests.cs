using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using PRIDETIX.SqlRace.RTA.Retry;
using SELNEVO.RTA.API;
using Xunit;

namespace ZenteRix.Tests.P024
{
    public class RetryRTAClientTests
    {
        [Fact]
        public async Task NetworkFailure_IsRetried_ServerError_IsNot()
        {
            // A raw responder on 127.0.0.1: the first connection is closed without an answer (a
            // network failure), later ones get the session for s-1 and a 404 for anything else.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port, which can only be read after Start.
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var requests = 0;
            var serving = Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient connection;
                    try { connection = await listener.AcceptTcpClientAsync(); } catch (Exception) { return; }
                    using (connection)
                    {
                        var stream = connection.GetStream();
                        // The whole request head is read first, so the first connection closes
                        // only after its request has arrived.
                        var requestLine = ReadHead(stream);
                        // Leaving through continue still disposes the connection, so the client
                        // sees the connection close with no answer.
                        if (++requests == 1)
                            continue;

                        var found = requestLine.StartsWith("GET /rta/v2/sessions/s-1/ ");
                        var body = found ? "{\"identity\":\"s-1\",\"state\":\"live\",\"timestamp\":\"2026-01-02T03:04:05+00:00\",\"identifier\":\"Run 1\"}" : "";
                        var head = (found ? "HTTP/1.1 200 OK\r\nContent-Type: application/json\r\n" : "HTTP/1.1 404 Not Found\r\n") +
                                   $"Content-Length: {Encoding.UTF8.GetByteCount(body)}\r\nConnection: close\r\n\r\n";
                        var bytes = Encoding.UTF8.GetBytes(head + body);
                        await stream.WriteAsync(bytes);
                    }
                }
            });

            // A short fixed delay keeps the retried first request quick.
            var retry = RTANetworkExceptionRetry.FixedDelay(TimeSpan.FromMilliseconds(20), TimeSpan.FromSeconds(10));
            using (var client = new RetryRTAClient(new HttpRTAClient(new Uri($"http://127.0.0.1:{port}/")), retry))
            {
                var session = await client.FindSessionAsync("s-1");
                Assert.Equal("s-1", session.Identity);
                // Two requests: the dropped one and its retry.
                Assert.Equal(2, requests);

                await Assert.ThrowsAsync<RTAServerException>(() => client.FindSessionAsync("s-2"));
                // The 404 costs exactly one request, because a server error is thrown without a
                // retry.
                Assert.Equal(3, requests);
            }

            // Stopping makes AcceptTcpClientAsync throw, which ends the serving loop.
            listener.Stop();
            await serving;
        }

        /// <summary>
        /// Reads byte by byte up to the blank line or the end of the stream. A GET has no body, so
        /// nothing else is read.
        /// </summary>
        private static string ReadHead(Stream stream)
        {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                var b = stream.ReadByte();
                if (b < 0)
                    break;
                head.Append((char)b);
            }
            return head.ToString();
        }
    }
}
