using System;
using System.Buffers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using SELNEVO.RTA.API.Net;
using SELNEVO.RTA.API.StreamParsers;
using SELNEVO.RTA.Model;
using SELNEVO.RTA.Model.Config;
using SELNEVO.RTA.Model.Data;
using SELNEVO.RTA.Model.Index;
using SELNEVO.RTA.Model.Metamodel;

namespace SELNEVO.RTA.API
{
    /// <summary>
    /// An <see cref="IRTAClient"/> implementation that uses the HTTP protocol to fetch sessions and data
    /// from a remote RTA server.
    /// </summary>
    public sealed class HttpRTAClient : IRTAClient
    {
        /// <summary>
        /// Every request and reader goes through this provider; it is shared by all calls and
        /// disposed with the client.
        /// </summary>
        private readonly IHttpProvider provider;
        private readonly Uri baseUri;
        /// <summary>
        /// May be null, in which case it is passed to ChunkStreamParser.Create as null.
        /// </summary>
        private readonly MemoryPool<byte> chunkPool;
        /// <summary>
        /// Selects the length-prefixed chunked protobuf parser when true and the plain
        /// multi-message parser when false; the public constructors always pass true.
        /// </summary>
        private readonly bool usePackedProtobuf;

        /// <summary>
        /// Create an RTA client that uses HTTP
        /// </summary>
        /// <param name="baseUri">The base URI to use.</param>
        public HttpRTAClient(Uri baseUri) : this(baseUri, new HttpClientProvider(), null, true)
        {
        }

        /// <summary>
        /// Create an RTA client that uses HTTP, tuned to a specific pool.
        /// </summary>
        /// <param name="baseUri">The base URI to use.</param>
        /// <param name="chunkPool">
        /// The pool in which to allocate a chunk of memory that components will use to return large amounts of data
        /// from the <see cref="IRTAClient"/> interface.  Providing a pool allows you to manage memory consumption
        /// in a very large systems.
        /// </param>
        public HttpRTAClient(Uri baseUri, MemoryPool<byte> chunkPool) : this(baseUri, new HttpClientProvider(), chunkPool, true)
        {
        }

        /// <summary>
        /// Only baseUri is checked for null; a null provider would surface at the first call or at
        /// Dispose instead of here.
        /// </summary>
        internal HttpRTAClient(Uri baseUri, IHttpProvider provider, MemoryPool<byte> chunkPool, bool usePackedProtobuf)
        {
            if (baseUri == null)
                throw new ArgumentNullException(nameof(baseUri));

            // The client owns the provider: Dispose disposes it, so one provider must not be
            // handed to two clients.
            this.provider = provider;
            this.baseUri = baseUri;
            this.chunkPool = chunkPool;
            this.usePackedProtobuf = usePackedProtobuf;
        }

        /// <inheritdoc/>
        public void SetAccessToken(string accessToken)
        {
            // The token is held by the provider, so it applies to every later request made through
            // this client.
            provider.SetAccessToken(accessToken);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            provider.Dispose();
        }

        /// <inheritdoc/>
        public Task<bool> HasConfigAsync(string identifier, CancellationToken cancellationToken = default(CancellationToken))
        {
            // HasConfigAsync and FindConfigAsync build the same URI; one only probes for
            // existence, the other fetches and parses the body.
            var asProtocol = MakeQueryUri.From(baseUri).Config(identifier);

            return provider.PeekAsync(asProtocol, cancellationToken);
        }

        /// <inheritdoc/>
        public Task<ConfigData> FindConfigAsync(string identifier, CancellationToken cancellationToken = default(CancellationToken))
        {
            // We don't really need to stream this, so just consume the whole
            // string and parse in-frame.
            var asProtocol = MakeQueryUri.From(baseUri).Config(identifier);

            return provider.GetAsync(asProtocol, new ConfigDataStreamParser(), cancellationToken);
        }

        /// <inheritdoc/>
        public Task<IList<SessionFolder>> GetSessionFoldersAsync(string parentFolder, CancellationToken cancellationToken = default(CancellationToken))
        {
            // We don't really need to stream this, so just consume the whole
            // string and parse in-frame.
            var asProtocol = MakeQueryUri.From(baseUri).SessionFolders(parentFolder);

            // The explicit type argument matters: the interface type, not a concrete list type, is
            // what the parser deserializes into and what the task returns.
            return provider.GetAsync<IList<SessionFolder>>(asProtocol, new JsonResultStreamParser<IList<SessionFolder>>(), cancellationToken);
        }

        /// <inheritdoc/>
        public Task<ServiceInfo> GetServiceInfoAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // We don't really need to stream this, so just consume the whole
            // string and parse in-frame.
            var asProtocol = MakeQueryUri.From(baseUri).ServiceInformation();

            return provider.GetAsync<ServiceInfo>(asProtocol, new JsonResultStreamParser<ServiceInfo>(), cancellationToken);
        }

        /// <inheritdoc/>
        public Task<SessionMetamodel> GetSessionMetamodelAsync(string folderSubtree=null, SessionOptions options=null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // We don't really need to stream this, so just consume the whole
            // string and parse in-frame.
            var asProtocol = MakeQueryUri.From(baseUri).SessionMetamodel(folderSubtree, options);

            return provider.GetAsync<SessionMetamodel>(asProtocol, new JsonResultStreamParser<SessionMetamodel>(), cancellationToken);
        }

        /// <inheritdoc/>
        public Task<IList<PropertySummary>> QuerySessionMetamodelAsync(string partialMatch, string folderSubtree=null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // We don't really need to stream this, so just consume the whole
            // string and parse in-frame.
            var asProtocol = MakeQueryUri.From(baseUri).MetamodelQuery(partialMatch, folderSubtree);

            return provider.GetAsync<IList<PropertySummary>>(asProtocol, new JsonResultStreamParser<IList<PropertySummary>>(), cancellationToken);
        }

        /// <inheritdoc/>
        public Task<SessionsPage> ListSessionsAsync(string folderSubtree=null, IList<PropertySort> sort=null, int pageIndex=0, int pageSize=0, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Note that we have elected no specific query mixin for this functionality, but have chosen to use
            // the empty query for it, as if we were querying.  We chose to do this for backwards compatibility;
            // using a GET request runs faster and results in smaller requests.
            return QuerySessionsAsync(null, folderSubtree, sort, pageIndex, pageSize, null, cancellationToken);
        }

        /// <inheritdoc/>
        public Task<SessionsPage> QuerySessionsAsync(string query, string folderSubtree=null, IList<PropertySort> sort=null, int pageIndex=0, int pageSize=0, SessionOptions options=null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // We don't really need to stream this, so just consume the whole
            // string and parse in-frame.
            var asProtocol = MakeQueryUri.From(baseUri).Sessions(query, folderSubtree, sort, pageIndex, pageSize, options);

            // An empty query with empty options keeps the request a plain GET, as
            // ListSessionsAsync relies on; any query text or options switches to a form POST,
            // which can carry longer parameters than a query string.
            if (String.IsNullOrEmpty(query) && SessionOptions.IsNullOrEmpty(options))
            {
                return provider.GetAsync<SessionsPage>(asProtocol,
                    new JsonResultStreamParser<SessionsPage>(), cancellationToken);
            }
            else
            {
                // The same URI object is used for both verbs; PostFormAsync is expected to move
                // its query parameters into the form body.
                return provider.PostFormAsync<SessionsPage>(asProtocol,
                    new JsonResultStreamParser<SessionsPage>(), cancellationToken);
            }
        }

        /// <inheritdoc/>
        public Task<Session> FindSessionAsync(string identity, SessionOptions options=null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // We don't really need to stream this, so just consume the whole
            // string and parse in-frame.
            var asProtocol = MakeQueryUri.From(baseUri).Session(identity, options);

            return provider.GetAsync<Session>(asProtocol, new JsonResultStreamParser<Session>(), cancellationToken);
        }

        /// <inheritdoc/>
        public Task<IRTADataReader<EventsList>> GetEventsAsync(string sessionIdentity, long? startTime=null, long? endTime=null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // See the note in GetRowDataAsync for the category of string 
            var asProtocol = MakeQueryUri.From(baseUri).Events(sessionIdentity, startTime, endTime);

            // Events use the same parser selection as the channel data readers, so the
            // usePackedProtobuf setting affects them too.
            return provider.GetReaderAsync(asProtocol, DataStreamParser(EventsList.Parser), cancellationToken);
        }

        /// <inheritdoc/>
        public Task<IRTADataReader<RowDataList>> GetRowDataAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime=null, long? endTime=null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Note: this is a list of property IDs, and therefore can be URL encoded.  If we ever make it a list
            // of property names instead, then we MUST take extra steps to make sure that the query string in 
            // ApiStreamParserForUri.XXX makes no attempt to unescape object properties or something.
            var asProtocol = MakeQueryUri.From(baseUri).RowData(sessionIdentity, channels, startTime, endTime);

            return provider.GetReaderAsync(asProtocol, DataStreamParser(RowDataList.Parser), cancellationToken);
        }

        /// <inheritdoc/>
        public Task<IRTADataReader<PeriodicDataList>> GetPeriodicDataAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // See the note in GetRowDataAsync for the category of string 
            var asProtocol = MakeQueryUri.From(baseUri).PeriodicData(sessionIdentity, channels, startTime, endTime);

            return provider.GetReaderAsync(asProtocol, DataStreamParser(PeriodicDataList.Parser), cancellationToken);
        }

        /// <inheritdoc/>
        public Task<IRTADataReader<TimestampedDataList>> GetTimestampedDataAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // See the note in GetRowDataAsync for the category of string 
            var asProtocol = MakeQueryUri.From(baseUri).TimestampedData(sessionIdentity, channels, startTime, endTime);

            return provider.GetReaderAsync(asProtocol, DataStreamParser(TimestampedDataList.Parser), cancellationToken);
        }

        /// <inheritdoc/>
        public Task<IRTADataReader<Chunk>> GetEventChunksAsync(string sessionIdentity, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // This is the same events URI as GetEventsAsync; only the parser differs, returning
            // raw chunks instead of decoded messages.
            var asProtocol = MakeQueryUri.From(baseUri).Events(sessionIdentity, startTime, endTime);

            // A new chunk parser is created per call, so readers never share parser state; all
            // share the one optional chunkPool.
            return provider.GetReaderAsync(asProtocol, ChunkStreamParser.Create(chunkPool), cancellationToken);
        }

        /// <inheritdoc/>
        public Task<IRTADataReader<Chunk>> GetRowDataChunksAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Note: this is a list of property IDs, and therefore can be URL encoded.  If we ever make it a list
            // of property names instead, then we MUST take extra steps to make sure that the query string in 
            // ApiStreamParserForUri.XXX makes no attempt to unescape object properties or something.
            var asProtocol = MakeQueryUri.From(baseUri).RowData(sessionIdentity, channels, startTime, endTime);

            return provider.GetReaderAsync(asProtocol, ChunkStreamParser.Create(chunkPool), cancellationToken);
        }

        /// <inheritdoc/>
        public Task<IRTADataReader<Chunk>> GetPeriodicDataChunksAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // See the note in GetRowDataAsync for the category of string 
            var asProtocol = MakeQueryUri.From(baseUri).PeriodicData(sessionIdentity, channels, startTime, endTime);

            return provider.GetReaderAsync(asProtocol, ChunkStreamParser.Create(chunkPool), cancellationToken);
        }

        /// <inheritdoc/>
        public Task<IRTADataReader<Chunk>> GetTimestampedDataChunksAsync(string sessionIdentity, ChannelRangeSet channels, long? startTime = null, long? endTime = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // See the note in GetRowDataAsync for the category of string 
            var asProtocol = MakeQueryUri.From(baseUri).TimestampedData(sessionIdentity, channels, startTime, endTime);

            return provider.GetReaderAsync(asProtocol, ChunkStreamParser.Create(chunkPool), cancellationToken);
        }

        /// <summary>
        /// Both branches parse the same message type T; they differ only in how messages are framed
        /// in the response stream.
        /// </summary>
        private IMultiResultStreamParser<T> DataStreamParser<T>(MessageParser<T> parser) where T : IMessage<T>
        {
            // A reader returned here is bound to the setting fixed at construction; changing it
            // needs a new client.
            if (usePackedProtobuf)
                return ChunkProtobufStreamParser<T>.Of(parser);
            else
                return MultiProtobufStreamParser<T>.Of(parser);
        }
    }
}
