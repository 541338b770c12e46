/*
 * Opens a disposable entry point to a remote RTA service. The static Open overloads check their
 * arguments, give each base URI a trailing slash, and build an instance that wraps an HTTP client
 * in a retrying client; a web-socket stream client is created only when a stream URI is given.
 * Query methods check for disposal and then forward to the retrying client. Opening a session
 * passes this instance to RTASession.OpenAsync, mounts the resulting session in the SessionManager
 * under the caller's key, and pairs the two. Access tokens are pushed to both clients.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using SELNEVO.Core;
using SELNEVO.FFC.Cache;
using SELNEVO.RTA.API;
using SELNEVO.RTA.Model;
using SELNEVO.RTA.Model.Index;
using SELNEVO.RTA.Model.Metamodel;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.RTA.Retry;

namespace PRIDETIX.SqlRace.RTA
{
    public sealed class RTASessionManager : IRTASessionManager, IRTASessionManagerServices
    {
        /// <summary>
        /// Retry schedule for the wrapped client. Waits start at 1 s and grow, but a grown delay is
        /// adopted only while it stays within 30 s. An operation gives up once its next wait would
        /// end more than 10 minutes after its first attempt.
        /// </summary>
        static readonly TimeSpan InitialRetryDelay = TimeSpan.FromSeconds(1.0);
        static readonly TimeSpan MaxRetryDelay = TimeSpan.FromSeconds(30.0);
        static readonly TimeSpan RetryTimeout = TimeSpan.FromMinutes(10.0);

        readonly SessionManager sm;
        readonly IFastConfigCache fastConfigCache;
        readonly IRTAClient client;
        readonly IRTAStreamClient streamClient;
        /// <summary>
        /// Volatile so that a Dispose on one thread is seen by the entry checks on other threads.
        /// It is set once and never cleared.
        /// </summary>
        volatile bool disposed;

        /// <summary>
        /// Creates a new SessionManager and connection information and gives no stream endpoint, so
        /// the stream client stays null.
        /// </summary>
        public static RTASessionManager Open(Uri baseUri) => Open(baseUri, null);

        public static RTASessionManager Open(Uri baseUri, Uri? baseStreamUri)
        {
            return Open(SessionManager.CreateSessionManager(), TransientConnectionInformation.Create(), baseUri, baseStreamUri);
        }

        public static RTASessionManager Open(SessionManager sm, TransientConnectionInformation connection, Uri baseUri) => Open(sm, connection, baseUri, null);

        public static RTASessionManager Open(SessionManager sm, TransientConnectionInformation connection, Uri baseUri, Uri? baseStreamUri)
        {
            if (sm == null) throw new ArgumentNullException(nameof(sm));
            if (connection == null) throw new ArgumentNullException(nameof(connection));
            if (baseUri == null) throw new ArgumentNullException(nameof(baseUri));

            var uriBuilder = new UriBuilder(baseUri);
            if (!uriBuilder.Path.EndsWith("/", StringComparison.InvariantCulture))
                uriBuilder.Path += "/";
            baseUri = uriBuilder.Uri;

            if (baseStreamUri != null)
            {
                uriBuilder = new UriBuilder(baseStreamUri);
                if (!uriBuilder.Path.EndsWith("/", StringComparison.InvariantCulture))
                    uriBuilder.Path += "/";
                baseStreamUri = uriBuilder.Uri;
            }

            return new RTASessionManager(sm, baseUri, baseStreamUri);
        }

        /// <summary>
        /// Private, so every instance comes through Open, which has already null-checked sm and
        /// baseUri and normalized both URIs.
        /// </summary>
        private RTASessionManager(SessionManager sm, Uri baseUri, Uri? baseStreamUri)
        {
            this.sm = sm;
            this.fastConfigCache = new FastConfigNullCache();
            var baseClient = new HttpRTAClient(baseUri);
            // With scaleFactor 1.5, each grown delay is the old delay plus 1.5 times it: 1 s, 2.5
            // s, 6.25 s, 15.625 s. The next step, 39.0625 s, is over the 30 s cap, so the waits
            // stay at 15.625 s.
            var retry = RTANetworkExceptionRetry.ExponentialDelay(
                scaleFactor: 1.5,
                initialRetryDelay: InitialRetryDelay,
                maxRetryDelay: MaxRetryDelay,
                timeout: RetryTimeout);
            this.client = new RetryRTAClient(baseClient, retry);
            // Left null without a stream URI. The RTAStreamClient property then returns null and
            // SetAccessToken skips it.
            this.streamClient = baseStreamUri != null ? new WebSocketRTAStreamClient(baseStreamUri) : null;
        }

        /// <summary>
        /// A second call returns early, so the client is disposed at most once. After disposal, the
        /// methods that check the flag throw ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            client.Dispose();
        }

        /// <summary>
        /// These explicit members expose the clients and the cache only through an
        /// IRTASessionManagerServices reference. They are not part of the public surface of this
        /// class.
        /// </summary>
        IRTAClient IRTASessionManagerServices.RTAClient => client;
        IRTAStreamClient IRTASessionManagerServices.RTAStreamClient => streamClient;
        IFastConfigCache IRTASessionManagerServices.FastConfigCache => fastConfigCache;

        /// <summary>
        /// This method is not async, so the disposal check throws straight to the caller instead of
        /// returning a faulted task. The same holds for the other non-async forwarding methods
        /// below.
        /// </summary>
        public Task<IList<SessionFolder>> GetSessionFoldersAsync(string parentFolder = null, CancellationToken cancellationToken = default)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(RTASessionManager));

            return client.GetSessionFoldersAsync(parentFolder, cancellationToken);
        }

        public Task<SessionMetamodel> GetSessionMetamodelAsync(string folderSubtree = null, SessionOptions options = null,
            CancellationToken cancellationToken = default)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(RTASessionManager));

            return client.GetSessionMetamodelAsync(folderSubtree, options, cancellationToken);
        }

        public Task<IList<PropertySummary>> QuerySessionMetamodelAsync(string partialMatch, string folderSubtree = null,
            CancellationToken cancellationToken = default)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(RTASessionManager));

            return client.QuerySessionMetamodelAsync(partialMatch, folderSubtree, cancellationToken);
        }

        public Task<SessionsPage> ListSessionsAsync(string folderSubtree = null, IList<PropertySort> sort = null,
            int pageIndex = 0, int pageSize = 0,
            CancellationToken cancellationToken = default)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(RTASessionManager));

            return client.ListSessionsAsync(folderSubtree, sort, pageIndex, pageSize, cancellationToken);
        }

        public Task<SessionsPage> QuerySessionsAsync(string query, string folderSubtree = null,
            IList<PropertySort> sort = null, int pageIndex = 0, int pageSize = 0, SessionOptions options = null,
            CancellationToken cancellationToken = default)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(RTASessionManager));

            return client.QuerySessionsAsync(query, folderSubtree, sort, pageIndex, pageSize, options, cancellationToken);
        }

        public Task<SELNEVO.RTA.Model.Session> FindSessionAsync(string identity, SessionOptions options = null, CancellationToken cancellationToken = default)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(RTASessionManager));

            return client.FindSessionAsync(identity, options, cancellationToken);
        }

        /// <summary>
        /// Being async, a disposed instance yields a faulted task here rather than a direct throw.
        /// The RTA session must be opened first, because its Mount is what gets registered in the
        /// SessionManager under sessionKey. The returned object pairs the RTA session with the
        /// mounted client session.
        /// </summary>
        public async Task<IRTAClientSession> OpenSessionAsync(SessionKey sessionKey, string sessionIdentity, CancellationToken cancellationToken)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(RTASessionManager));

            var session = await RTASession.OpenAsync(sessionIdentity, this, cancellationToken).ConfigureAwait(false);
            var clientSession = sm.MountSession(session.Mount, sessionKey);

            return new RTAClientSession(session, clientSession);
        }

        /// <summary>
        /// Same steps as OpenSessionAsync, except that the RTA session is opened over a parent
        /// identity plus child identities and is then mounted as one client session.
        /// </summary>
        public async Task<IRTAClientSession> OpenSessionsAsync(SessionKey sessionKey, string sessionIdentity, IEnumerable<string> childSessionIdentities, CancellationToken cancellationToken)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(RTASessionManager));

            var session = await RTASession.OpenAsync(sessionIdentity, childSessionIdentities, this, cancellationToken).ConfigureAwait(false);
            var clientSession = sm.MountSession(session.Mount, sessionKey);

            return new RTAClientSession(session, clientSession);
        }

        /// <summary>
        /// Awaited inside an async method, so both the disposal check and any failure arrive in the
        /// returned task. RetryRTAClient passes this call through without retrying.
        /// </summary>
        public async Task<ServiceInfo> GetServiceInfoAsync(CancellationToken cancellationToken = default)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(RTASessionManager));

            return await client.GetServiceInfoAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Set the API access token.
        /// </summary>
        public void SetAccessToken(string accessToken)
        {
            // The stream client, which exists only when a stream URI was given, gets the same
            // token.
            client.SetAccessToken(accessToken);
            streamClient?.SetAccessToken(accessToken);
        }
    }
}
