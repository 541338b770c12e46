/*
 * Opens a WebSocket to the session-stream endpoint under the base URI and hands the connected
 * socket to a WebSocketRTAStreamSession, which then owns it. Every connection requests the fixed
 * subprotocol. The token last set by SetAccessToken is sent as a bearer Authorization header on
 * each later connect.
 */
using System;
using System.Buffers;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using K4os.Compression.LZ4;
using SELNEVO.RTA.API.Net;
using SELNEVO.RTA.Model.Net.Stream;

namespace SELNEVO.RTA.API
{
    public sealed class WebSocketRTAStreamClient : IRTAStreamClient, IRTAOAuthClient
    {
        private const string SubProtocol = "selnevo.rta.stream-lz4";

        private readonly Uri baseUri;
        private string accessToken;
        
        public WebSocketRTAStreamClient(Uri baseUri)
        {
            this.baseUri = baseUri ?? throw new ArgumentNullException(nameof(baseUri));
        }

        public void Dispose()
        {
        }

        public void SetAccessToken(string accessToken)
        {
            this.accessToken = accessToken;
        }

        public async Task<IRTAStreamSession> OpenSessionAsync(string identity, CancellationToken cancellationToken)
        {
            if(identity == null) 
                throw new ArgumentNullException(nameof(identity));

            var url = MakeQueryUri.From(baseUri).SessionStream(identity).ToGetRequestUri();

            // ok is set only after ConnectAsync succeeds, so a failed or cancelled connect
            // disposes the socket in finally; on success the session takes over disposal.
            bool ok = false;
            var socket = new System.Net.WebSockets.ClientWebSocket();
            try
            {
                socket.Options.AddSubProtocol(SubProtocol);

                // Read into a local so the null check and the header use the same value even if
                // SetAccessToken runs at the same time.
                var myAccessToken = this.accessToken;
                if (myAccessToken != null)
                    socket.Options.SetRequestHeader("Authorization", $"Bearer {myAccessToken}");

                await socket.ConnectAsync(url, cancellationToken).ConfigureAwait(false);

                ok = true;

                return new WebSocketRTAStreamSession(socket);
            }
            finally
            {
                if(!ok)
                    socket.Dispose();
            }
        }
    }
}
