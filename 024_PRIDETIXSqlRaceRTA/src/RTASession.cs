using PRIDETIX.SqlRace.RTA.Extensions;
using PRIDETIX.SqlRace.RTA.Planner;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Linq;
using Newtonsoft.Json;
using SELNEVO.RTA.Model;
using SELNEVO.RTA.API;
using PRIDETIX.SqlRace.Common;
using SELNEVO.Configuration;
using SELNEVO.RTA.Model.Config;
using SELNEVO.RTA.Model.Data;
using System.IO;
using System.Collections;
using System.Collections.Immutable;
using PRIDETIX.SqlRace.Domain.MountedSessions;
using SELNEVO.RTA.Model.Index;
using SELNEVO.RTA.Model.Net.Stream;

namespace PRIDETIX.SqlRace.RTA
{
    /// <summary>
    /// RTA session manager, responsible for all RTA-related data on a mounted
    /// session and its siblings.
    ///
    /// Most of the actual work is passed off to other classes (RequestPlan),
    /// leaving this class repsonsible for the overall flow of calls to fill
    /// requests, and track dependencies between them.
    /// </summary>
    internal sealed class RTASession : IDisposable, IRTADataRequests
    {
        /// <summary>
        /// Property names are camel-cased, except names set explicitly and dictionary keys. Dates
        /// are read as DateTimeOffset with their original offset kept.
        /// </summary>
        private static readonly Newtonsoft.Json.JsonSerializerSettings JsonSettings = new Newtonsoft.Json.JsonSerializerSettings()
        {
            // Default resolver is camel case as in .http interface
            ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver
            {
                NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy
                {
                    ProcessDictionaryKeys = false, OverrideSpecifiedNames = false
                }
            },
            // Parse dates as DateTimeOffset, keeping their original time zone kind for round-trip conversion
            DateParseHandling = Newtonsoft.Json.DateParseHandling.DateTimeOffset,
            DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.RoundtripKind,
        };

        // Copied from monitoring code, as we need these numbers to match
        private static readonly int MinReadFailureRetryDelay = 1000;
        /// <summary>
        /// These bounds set the random retry delay after a network read failure. They must stay
        /// matched to the monitoring values.
        /// </summary>
        private static readonly int MaxReadFailureRetryDelay = 4000;
        private static readonly Random RandomReadFailureRetry = new Random();

        public RTAMountedSession Mount { get; }

        private readonly IRTAMountedSessionAccess mountedSessionAccess;
        private readonly IRTASessionManagerServices services;
        private readonly RTAConfigMounter configMounter;
        private readonly RequestPlanner planner;
        private readonly Dictionary<string, StreamSessionState> streamStates = new Dictionary<string, StreamSessionState>();
        private readonly List<Task> streamTasks = new List<Task>();
        private readonly CancellationTokenSource cts;

        private volatile Task publishConfigsTask = Task.CompletedTask;
        private bool disposed;

        public static async Task<RTASession> OpenAsync(
            string sessionIdentity,
            IRTASessionManagerServices services,
            CancellationToken cancellationToken)
        {
            if (sessionIdentity == null)
            {
                throw new ArgumentNullException(nameof(sessionIdentity));
            }
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            var bundle = await BootstrapSessions(ImmutableList.Create(sessionIdentity), services.RTAClient, services.RTAStreamClient, cancellationToken).ConfigureAwait(false);
            var mount = new RTAMountedSession(bundle.Single().Session);

            return new RTASession(bundle, mount, services);
        }

        public static async Task<RTASession> OpenAsync(
            string sessionIdentity,
            IEnumerable<string> childSessionIdentities,
            IRTASessionManagerServices services,
            CancellationToken cancellationToken)
        {
            if (sessionIdentity == null)
            {
                throw new ArgumentNullException(nameof(sessionIdentity));
            }
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            // The parent identity comes first, and null and duplicate children are removed.
            // Distinct keeps first occurrences, so the parent stays at index 0 for First and
            // Skip(1) below.
            var allIdentities = ImmutableList.Create(sessionIdentity)
                .Concat(childSessionIdentities ?? Enumerable.Empty<string>())
                .Where(s => s != null)
                .Distinct();

            var all = await BootstrapSessions(allIdentities, services.RTAClient, services.RTAStreamClient, cancellationToken).ConfigureAwait(false);
            var mounted = all.First().Session;
            var children = all.Skip(1).Select(s => s.Session).ToList();
            var mount = new RTAMountedSession(mounted, children);

            return new RTASession(all, mount, services);
        }

        private RTASession(
            IEnumerable<BootstrapSession> bootstrapSessions,
            RTAMountedSession mount,
            IRTASessionManagerServices services)
        {
            Mount = mount;
            mountedSessionAccess = mount;
            this.services = services;
            configMounter = new RTAConfigMounter(services.FastConfigCache);
            planner = new RequestPlanner();
            cts = new CancellationTokenSource();

            mountedSessionAccess.UnresolvedChannelRequest += OnUnresolvedChannelRequest;
            mountedSessionAccess.UnresolvedEventsRequest += OnUnresolvedEventsRequest;

            foreach (var bootstrapSession in bootstrapSessions)
            {
                SetupLocalSession(bootstrapSession);
            }
        }

        public void Dispose()
        {
            // Dispose is idempotent, but the flag is not synchronised.
            if (disposed)
            {
                return;
            }
            disposed = true;

            try
            {
                try
                {
                    // Pending config publishes are given five seconds to finish before
                    // cancellation, so the mount is not left partly bound.
                    publishConfigsTask.Wait(5000);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Exception during Dispose while completing publishing config to the mounted session");
                }

                // Cancelling the token makes the unresolved request handlers decline further work
                // and triggers each stream loop's close callback.
                cts.Cancel();

                try
                {
                    // Stream tasks get up to thirty seconds, which matches the grace period each
                    // loop allows its clean close.
                    Task.WaitAll(streamTasks.ToArray(), 30000);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Exception during RTA stream task shutdown");
                }
            }
            finally
            {
                cts.Dispose();
            }
        }

        /// <summary>
        /// Session descriptions, as returned by the RTA service, and the stream
        /// session (if one is available) associated with each RTA session
        /// </summary>
        private sealed class BootstrapSession
        {
            public BootstrapSession(Session session, IRTAStreamSession stream, IList<(SessionConfigBinding, ConfigData)> configs)
            {
                Session = session;
                Stream = stream;
                Configs = configs;
            }

            public Session Session { get; }

            public IRTAStreamSession Stream { get; }

            public IList<(SessionConfigBinding, ConfigData)> Configs { get; }
        }

        private static async Task<IList<BootstrapSession>> BootstrapSessions(
            IEnumerable<string> sessionIdentities,
            IRTAClient client,
            IRTAStreamClient streamClient,
            CancellationToken cancellationToken)
        {
            // All sessions bootstrap in parallel. Task.WhenAll keeps input order, and any single
            // failure fails the whole open.
            return await Task.WhenAll(sessionIdentities.Select(async identity =>
            {
                var (session, stream) = await OpenSessionAndStreamAsync(identity, client, streamClient, cancellationToken).ConfigureAwait(false);
                // Sessions without config bindings load no configurations.
                var configs = await FetchConfigsAsync(client, session.ConfigBindings ?? Enumerable.Empty<SessionConfigBinding>(), cancellationToken).ConfigureAwait(false);
                return new BootstrapSession(session, stream, configs);
            })).ConfigureAwait(false);
        }

        private static async Task<(Session Session, IRTAStreamSession Stream)> OpenSessionAndStreamAsync(
            string identity,
            IRTASessionClient sessionClient,
            IRTAStreamClient streamClient,
            CancellationToken cancellationToken)
        {
            // While there is really little risk in opening a streaming
            // connection for a session that will later be found to be
            // archived, it may be undesirable to have many such connections,
            // so we'll start fetching before opening the stream while not
            // awaiting until both are subscribed.
            // This scheme will also reduce bootstrap latency overall, as the
            // "requires" of the stream can be re-established in parallel.
            IRTAStreamSession stream = null;
            Session streamSession = null;
            // This lookup is started but not awaited yet, so it overlaps with opening the stream
            // and bootstrap latency stays close to the slower of the two calls.
            var futureServiceSession = sessionClient.FindSessionAsync(identity, SessionOptions.None, cancellationToken);

            if (streamClient != null)
            {
                try
                {
                    stream = await streamClient.OpenSessionAsync(identity, cancellationToken).ConfigureAwait(false);
                }
                catch (WebSocketException ex)
                {
                    Log.Error(ex, "RTA stream session '{0}' failed to connect to web socket", identity);
                }
            }

            // Always fetch the service session, as we need to know if the
            // session has been archived (required for completed mounts)
            var serviceSession = await futureServiceSession.ConfigureAwait(false);
            
            // The service lookup was started before the stream was opened so that both run
            // concurrently. A session already Complete or later needs no live updates, so its
            // stream is closed at once.
            if (stream != null && serviceSession != null && serviceSession.State >= SessionState.Complete)
            {
                // For simplicity just shut it down, if it did not immediately
                // transition to closed from open.
                Log.Info("RTA stream session '{0}' is available but not required: service session state is {1}", identity, serviceSession.State);
                await stream.CloseAsync(cancellationToken).ConfigureAwait(false);
                stream.Dispose();
                stream = null;
            }

            if (stream != null)
            {
                try
                {
                    try
                    {
                        // Limit the amount of time we'll wait for the stream to connect; not so long that the client's
                        // patience will expire. We could include this time in the client's timeout, as we're probably
                        // negotiating here in HasSession, but there is no good way to do that, and it isn't terribly
                        // well publicized (e.g. cannot find instructions for .NET at
                        // https://docs.microsoft.com/en-us/rest/api/signalr/negotiate#extend-the-negotiation-timeout),
                        // anyway.
                        using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                        {
                            cts.CancelAfter(TimeSpan.FromSeconds(5));

                            // The first message that RTA sends is the "Required" session. If we fail to read this
                            // message (e.g. due to cancellation, ordering issues), then bootstrap with the service
                            // session alone
                            var burst = await stream.ReadAsync(cts.Token).ConfigureAwait(false);
                            // A null burst means the socket closed before sending anything. The
                            // stream is then discarded in the finally block and bootstrap
                            // continues from the service session alone.
                            if (burst != null)
                            {
                                if (burst.Data.Count != 1 || burst.Data[0].DataCase != StreamData.DataOneofCase.SessionJson)
                                {
                                    var dataCaseString = string.Join(", ", burst.Data.Select(d => d.DataCase));
                                    throw new RTADataException($"Expected RTA web socket to send an initial burst containing a single {StreamData.DataOneofCase.SessionJson}; got [{dataCaseString}]");
                                }

                                streamSession = ParseSessionJson(burst.Data[0]);
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // Only the caller's token distinguishes the two kinds of cancellation. If
                        // it is not cancelled, the five second linked timeout fired, and that is
                        // reported as a timeout instead of a cancellation.
                        if (!cancellationToken.IsCancellationRequested)
                        {
                            // We gave the read some time; if cancel was not requested
                            // then it must have been due to our timeout above.
                            throw new TimeoutException($"Timed out waiting for RTA web socket to send initial {StreamData.DataOneofCase.SessionJson}");
                        }

                        // Rethrow; don't report this as a read failure because it is due to
                        // stopping the session abruptly.
                        throw;
                    }
                    catch (RTAWebSocketServerException ex)
                    {
                        Log.Error(ex, "RTA stream session '{0}' web socket error: {1} {2}", identity, ex.CloseStatus, ex.CloseStatusDescription);
                    }
                }
                finally
                {
                    // A null stream session here means the initial read timed out, was cancelled,
                    // returned null or hit a server error. The stream cannot be kept without its
                    // starting session, so it is closed and dropped. When an exception is
                    // propagating, this close runs before the exception leaves the method.
                    if (streamSession == null)
                    {
                        // We need to abort the stream, because we cannot observe it correctly
                        await stream.CloseAsync(cancellationToken).ConfigureAwait(false);
                        stream.Dispose();
                        stream = null;
                    }
                }
            }

            // Both sources exist only when the service session is found and the stream delivered
            // its initial session. The one whose end timestamp is later wins, and missing
            // descriptive fields are filled from the other. A null end timestamp on the service
            // session never outranks the stream session, because the comparison of nullable values
            // is false when either side is null.
            if (streamSession != null && serviceSession != null)
            {
                // If the stream session appears to be the later or equal version, use that whilst falling back to the
                // details in the service session - this is partially an experiment to see how we get on.

                Session newestSession;
                Session fallbackSession;
                if ((serviceSession.EndTimestamp > streamSession.EndTimestamp) ||
                    (serviceSession.EndTimestamp != null && streamSession.EndTimestamp == null))
                {
                    // Check to ensure a sneaky update to the service session has not been made, and is therefore more
                    // up to date
                    Log.Info("RTA stream session '{0}' and service session are both available, and the service session appears to be more up to date", identity);
                    newestSession = serviceSession;
                    fallbackSession = streamSession;
                }
                else
                {
                    Log.Info("RTA stream session '{0}' and service session are both available, and the stream session appears to be at least as up to date as the service session", identity);
                    newestSession = streamSession;
                    fallbackSession = serviceSession;
                }

                // The following properties are in the service session but not (currently) the stream session, so fall
                // back to them
                if (newestSession.Details == null)
                {
                    newestSession.Details = fallbackSession.Details;
                }
                if (newestSession.ExtDetails == null)
                {
                    newestSession.ExtDetails = fallbackSession.ExtDetails;
                }
                if (newestSession.ConfigBindings == null)
                {
                    newestSession.ConfigBindings = fallbackSession.ConfigBindings;
                }
                if (newestSession.Alternates == null)
                {
                    newestSession.Alternates = fallbackSession.Alternates;
                }
                if (newestSession.Children == null)
                {
                    newestSession.Children = fallbackSession.Children;
                }

                return (newestSession, stream);
            }
            else if (streamSession != null)
            {
                Log.Info("RTA stream session '{0}' is available without corresponding service session", identity);
                return (streamSession, stream);
            }
            else if (serviceSession != null)
            {
                return (serviceSession, stream: null);
            }
            else
            {
                throw new RTAException("RTA session not found (may previously have been available): " + identity);
            }
        }

        private static async Task<IList<(SessionConfigBinding, ConfigData)>> FetchConfigsAsync(
            IRTAConfigClient client,
            IEnumerable<SessionConfigBinding> configBindings,
            CancellationToken cancellationToken)
        {
            // The ToList makes every FindConfigAsync call start before any result is awaited, so
            // all lookups run concurrently.
            return await Task.WhenAll(configBindings.Select(cb =>
            {
                var configIdentifier = cb.Identifier;
                var futureConfig = client.FindConfigAsync(configIdentifier, cancellationToken);
                return (cb, futureConfig);
            }).ToList().Select<(SessionConfigBinding cb, Task<ConfigData> future), Task<(SessionConfigBinding, ConfigData)>>(
                    async (cbc) =>
                    {
                        // Fetch all configs in parallel
                        var config = await cbc.future.ConfigureAwait(false);
                        // A Format of None is how a missing configuration comes back. It fails the
                        // whole bootstrap instead of mounting without it.
                        if (config.Format == ConfigFormat.None)
                        {
                            // Could not find this config?
                            throw new RTAException("RTA configuration not found (may previously have been available): " + cbc.cb.Identifier);
                        }

                        return (cbc.cb, config);
                    })
                ).ConfigureAwait(false);
        }

        private void SetupLocalSession(BootstrapSession bootstrapSession)
        {
            var session = bootstrapSession.Session;
            var identity = session.Identity;

            // Mount configs
            var mounted = configMounter.MountConfigs(bootstrapSession.Configs).ToList();

            // Resolve configs
            var resolved = mounted.Select(t => (t.Item1, t.Item2.Resolve())).ToList();

            // Calculate config bindings
            var configBindings = planner.AddSession(identity, resolved);

            // Mount configs and bind them
            var toPublish = mounted.Zip(configBindings, (mc, lcb) => (mc.Item2, lcb.ServerChannelOffset, lcb.LocalChannelOffset)).ToList();

            // The current task must be captured before publishConfigsTask is replaced. Reading the
            // field inside the lambda would make the new task wait on itself.
            var currentConfigTask = publishConfigsTask;
            // Publishing is chained onto the previous publish task, so configurations from several
            // sessions reach the mount in the order SetupLocalSession was called.
            // WaitForConfiguration returns the latest link of this chain, so awaiting it also
            // covers every earlier publish.
            publishConfigsTask = Task.Run(async () =>
            {
                // It is allowable for a LocalConfigBinding to be served after all configs have been added - in other
                // words, this Task does not need to be followed by planner.CompleteAddSession(...)

                // Ensure that prior to mounting new configurations all prior configuration updates are complete
                await currentConfigTask.ConfigureAwait(false);

                PublishMountedConfigs(toPublish);
            });

            // If the session was still open at the commencement of bootstrap, attempt to retain a streaming
            // subscription for chanel data, and configuration updates
            if (session.State < SessionState.Complete && services.RTAStreamClient != null)
            {
                var state = new StreamSessionState()
                {
                    StreamSession = bootstrapSession.Stream,
                };
                streamStates[identity] = state;
                streamTasks.Add(Task.Run(async () =>
                {
                    await StreamReadLoop(identity, state).ConfigureAwait(false);
                }));
            }
        }

        private void PublishMountedConfigs(ICollection<(IMountedConfiguration, uint, uint)> bindings)
        {
            foreach (var toBind in bindings)
            {
                // All configurations are added before any binding, so every identifier named in
                // the binding is already known to the mount.
                mountedSessionAccess.AddConfiguration(toBind.Item1);
            }

            var offsetBindings = bindings.Select(
                binding => new KeyValuePair<string, uint>(binding.Item1.Identifier, binding.Item2 + binding.Item3));
            mountedSessionAccess.BindConfiguration(offsetBindings);
        }

        /// <summary>
        /// Processes unresolved channel request events raised by
        /// <code>mountedSessionAccess</code> until there are no more plans to
        /// execute.
        ///
        /// This method is not reentrant
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnUnresolvedChannelRequest(object sender, UnresolvedChannelEventArgs args)
        {
            // After Dispose has started, Resolved is left false, so the mount treats the request
            // as unresolved instead of blocking on cancelled work.
            if (cts.IsCancellationRequested)
            {
                // Signal "unresolved" to further calls once dispose is in play
                return;
            }

            // Not asynchronous, as underlying API for Handle methods is not.
            ExecuteUnresolvedChannelRequest(
                args.ChannelId, args.StartTime, args.EndTime
            ).GetAwaiter().GetResult();

            args.Resolved = true;
        }

        private void OnUnresolvedEventsRequest(object sender, UnresolvedEventsEventArgs args)
        {
            if (cts.IsCancellationRequested)
            {
                // Signal "unresolved" to further calls once dispose is in play
                return;
            }

            // Not asynchronous, as underlying API for Handle methods is not.
            ExecuteUnresolvedEventsRequest(
                args.StartTime, args.EndTime
            ).GetAwaiter().GetResult();

            args.Resolved = true;
        }

        private async Task ExecuteUnresolvedChannelRequest(
            uint channelId, long? startTime, long? endTime)
        {
            // The configuration task is captured once per request, so every plan in every round
            // waits on the same publish. Publishes chained after this point are not awaited.
            Task waitForConfig = WaitForConfiguration();

            CancellationToken ct = cts.Token;
            var filter = new RTAChannelFilter
            {
                StartTime = startTime,
                EndTime = endTime,
            };

            IList<ISamplesRequestPlan> plans;
            // The loop keeps asking the planner until it returns no plans. Each round runs in
            // parallel, and concluding every plan is what lets the planner eventually return an
            // empty list.
            while ((plans = await planner.PlanChannelRequestAsync(channelId, filter, ct).ConfigureAwait(false)).Count > 0)
            {
                await Task.WhenAll(plans
                        // Execute in separate threads: parallelism is intentional
                        .Select(plan => ExecuteSamplesRequestPlanAsync(plan, waitForConfig, ct))
                ).ConfigureAwait(false);
            }
        }

        private async Task ExecuteUnresolvedEventsRequest(long? startTime, long? endTime)
        {
            Task waitForConfig = WaitForConfiguration();

            CancellationToken ct = cts.Token;
            var filter = new RTAEventsFilter
            {
                StartTime = startTime,
                EndTime = endTime,
            };

            IList<IEventsRequestPlan> plans;
            while ((plans = await planner.PlanEventsRequestAsync(filter, ct).ConfigureAwait(false)).Count > 0)
            {
                await Task.WhenAll(plans
                        // Execute in separate threads: parallelism is intentional
                        .Select(plan => ExecuteEventsRequestPlanAsync(plan, waitForConfig, ct))
                ).ConfigureAwait(false);
            }
        }

        private async Task UpdateStreamSubscription(ISamplesRequestPlan plan, Task waitForConfig, CancellationToken cancellationToken)
        {
            // Only sessions that were still open at bootstrap have a stream state. For other
            // sessions, no subscription is made.
            if (streamStates.TryGetValue(plan.SessionIdentity, out var state))
            {
                // The subscription is recorded in the stream plan even while no stream is
                // connected. After a reconnect, MakeFullSubscription replays it.
                var subscription = state.Plan.SubscribeDataChannels(plan.ChannelRanges.ChannelIds().ToList(), plan.LocalChannelOffset, waitForConfig);
                var streamSession = state.StreamSession;
                if (streamSession != null)
                {
                    try
                    {
                        Log.Info("RTA stream session '{0}' subscription change: {1}", plan.SessionIdentity, subscription);
                        await streamSession.SubscribeAsync(subscription, cancellationToken).ConfigureAwait(false);
                    }
                    catch (WebSocketException ex)
                    {
                        Log.Error(ex, "RTA stream session '{0}' failed to update subscription: {1}", plan.SessionIdentity, subscription);
                    }
                }
            }
        }

        private async Task UpdateStreamSubscription(IEventsRequestPlan plan, Task waitForConfig, CancellationToken cancellationToken)
        {
            if (streamStates.TryGetValue(plan.SessionIdentity, out var state))
            {
                var subscription = state.Plan.SubscribeEvents(waitForConfig);
                var streamSession = state.StreamSession;
                if (streamSession != null)
                {
                    try
                    {
                        Log.Info("RTA stream session '{0}' subscription change: {1}", plan.SessionIdentity, subscription);
                        await streamSession.SubscribeAsync(subscription, cancellationToken).ConfigureAwait(false);
                    }
                    catch (WebSocketException ex)
                    {
                        Log.Error(ex, "RTA stream session '{0}' failed to update subscription: {1}", plan.SessionIdentity, subscription);
                    }
                }
            }
        }

        public async Task ResolveAppParametersAsync(
            ICollection<string> appNames,
            RTAChannelFilter filter = default,
            CancellationToken cancellationToken = default)
        {
            var waitForConfig = WaitForConfiguration();
            
            IList<ISamplesRequestPlan> plans;
            while ((plans = await planner.PlanAppParametersRequestAsync(appNames.ToList(), filter, cancellationToken).ConfigureAwait(false)).Count > 0)
            {
                await Task.WhenAll(plans
                        // Execute in separate threads: parallelism is intentional
                        .Select(plan => ExecuteSamplesRequestPlanAsync(plan, waitForConfig, cancellationToken))
                ).ConfigureAwait(false);
            }
        }

        public async Task ResolveParametersAsync(
            ICollection<string> parameterIdentifiers,
            RTAChannelFilter filter = default,
            CancellationToken cancellationToken = default)
        {
            var waitForConfig = WaitForConfiguration();
            
            IList<ISamplesRequestPlan> plans;
            while ((plans = await planner.PlanParametersRequestAsync(parameterIdentifiers, filter, cancellationToken).ConfigureAwait(false)).Count > 0)
            {
                await Task.WhenAll(plans
                        // Execute in separate threads: parallelism is intentional
                        .Select(plan => ExecuteSamplesRequestPlanAsync(plan, waitForConfig, cancellationToken))
                ).ConfigureAwait(false);
            }
        }

        public async Task ResolveEventsAsync(
            RTAEventsFilter filter = default,
            CancellationToken cancellationToken = default)
        {
            var waitForConfig = WaitForConfiguration();

            IList<IEventsRequestPlan> plans;
            while ((plans = await planner.PlanEventsRequestAsync(filter, cancellationToken).ConfigureAwait(false)).Count > 0)
            {
                await Task.WhenAll(plans
                        // Execute in separate threads: parallelism is intentional
                        .Select(plan => ExecuteEventsRequestPlanAsync(plan, waitForConfig, cancellationToken))
                ).ConfigureAwait(false);
            }
        }

        private async Task ExecuteSamplesRequestPlanAsync(
            ISamplesRequestPlan plan,
            Task waitForConfig,
            CancellationToken cancellationToken
        )
        {
            bool ok = false;
            long? earliestTime = null;
            // The capacity is only a size hint. It casts the plan's channel count to int.
            var latestChannelTimes = new Dictionary<uint, long>(capacity: (int)plan.ChannelRanges.ChannelIdCount);

            try
            {
                // The stream subscription is widened before the historical read, so live data for
                // these channels is requested while the read runs.
                await UpdateStreamSubscription(plan, waitForConfig, cancellationToken).ConfigureAwait(false);

                // The request is issued before waiting for configuration, so the network fetch
                // overlaps with publishing. Chunks are added to the mount only after the
                // configuration they refer to has been bound.
                using (var reader = await RequestSamplesAsync(plan, cancellationToken).ConfigureAwait(false))
                {
                    await waitForConfig.ConfigureAwait(false);

                    var dataSource = plan.DataSource;
                    var localChannelOffset = plan.LocalChannelOffset;

                    Chunk chunk;
                    while ((chunk = await reader.ReadAsync(cancellationToken).ConfigureAwait(false)) != null)
                    {
                        switch (dataSource)
                        {
                            case ChannelDataSource.Timestamped:
                                mountedSessionAccess.AddTimestampedDataChunk(chunk, localChannelOffset);
                                break;
                            case ChannelDataSource.Periodic:
                                mountedSessionAccess.AddPeriodicDataChunk(chunk, localChannelOffset);
                                break;
                            case ChannelDataSource.RowData:
                                mountedSessionAccess.AddRowDataChunk(chunk, localChannelOffset);
                                break;
                            default:
                                throw new NotImplementedException();
                        }

                        // Only the first chunk sets this value unconditionally. After that it
                        // changes only when a chunk starts later than the stored value.
                        if (earliestTime == null || earliestTime < chunk.StartTime)
                        {
                            earliestTime = chunk.StartTime;
                        }
                        var channelIds = chunk.Data.ChannelIds;
                        for (int i = 0; i < channelIds.Count; ++i)
                        {
                            // Later chunks overwrite earlier ones, so each channel keeps the end
                            // time of the last chunk that contained it.
                            latestChannelTimes[channelIds[i]] = chunk.EndTime;
                        }
                    }
                }
                ok = true;
            }
            catch (RTANetworkException ex)
            {
                // After a network failure the method waits a random 1 to 4 seconds and then
                // concludes the plan as cancelled. Callers looping on the planner therefore retry
                // the gap with a delay instead of spinning. If the token is cancelled during this
                // wait, the delay throws, and the finally block still concludes the plan.
                Log.Error($"RTA network failure [{plan}] whilst reading", ex);
                // Never crash due to transient failure: the worst case will be gaps in the data returned to the client
                await ReadRetryDelayAsync(cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // We must always conclude the plan, and have some idea of how complete it was
                if (ok)
                {
                    plan.Complete();
                }
                else if (earliestTime != null)
                {
                    plan.Cancel(earliestTime.Value, latestChannelTimes);
                }
                else
                {
                    // This plan never marked a chunk, so we can be optimistic and assume it did not need to
                    plan.Cancel();
                }
            }
        }

        private async Task ExecuteEventsRequestPlanAsync(
            IEventsRequestPlan plan,
            Task waitForConfig,
            CancellationToken cancellationToken
        )
        {
            bool ok = false;
            long? latestTime = null;

            try
            {
                await UpdateStreamSubscription(plan, waitForConfig, cancellationToken).ConfigureAwait(false);

                using (var reader = await RequestEventsAsync(plan, cancellationToken).ConfigureAwait(false))
                {
                    await waitForConfig.ConfigureAwait(false);

                    Chunk chunk;
                    while ((chunk = await reader.ReadAsync(cancellationToken).ConfigureAwait(false)) != null)
                    {
                        mountedSessionAccess.AddEventsChunk(chunk);
                        latestTime = chunk.EndTime;
                    }
                }
                ok = true;
            }
            catch (RTANetworkException ex)
            {
                Log.Error($"RTA network failure [{plan}] whilst reading", ex);
                // Never crash due to transient failure: the worst case will be gaps in the data returned to the client
                await ReadRetryDelayAsync(cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // We must always conclude the plan, and have some idea of how complete it was
                if (ok)
                {
                    plan.Complete();
                }
                else if (latestTime != null)
                {
                    plan.Cancel(latestTime.Value);
                }
                else
                {
                    // This plan never marked a chunk, so we can be optimistic and assume it did not need to
                    plan.Cancel();
                }
            }
        }

        private Task<IRTADataReader<Chunk>> RequestEventsAsync(
            IEventsRequestPlan plan,
            CancellationToken cancellationToken)
        {
            return services.RTAClient.GetEventChunksAsync(
                plan.SessionIdentity, plan.StartTime, plan.EndTime,
                cancellationToken);
        }

        private Task<IRTADataReader<Chunk>> RequestSamplesAsync(
            ISamplesRequestPlan plan,
            CancellationToken cancellationToken)
        {
            switch (plan.DataSource)
            {
                case ChannelDataSource.Timestamped:
                    return services.RTAClient.GetTimestampedDataChunksAsync(
                        plan.SessionIdentity, plan.ChannelRanges,
                        plan.StartTime, plan.EndTime,
                        cancellationToken);
                case ChannelDataSource.Periodic:
                    return services.RTAClient.GetPeriodicDataChunksAsync(
                        plan.SessionIdentity, plan.ChannelRanges,
                        plan.StartTime, plan.EndTime,
                        cancellationToken);
                case ChannelDataSource.RowData:
                    return services.RTAClient.GetRowDataChunksAsync(
                        plan.SessionIdentity, plan.ChannelRanges,
                        plan.StartTime, plan.EndTime,
                        cancellationToken);
                default:
                    throw new NotImplementedException(
                        $"Cannot execute request [{plan}]: unsupported data source ({plan.DataSource})");
            }
        }

        /// <summary>
        /// The jitter spreads retries from parallel plans. Random.Next excludes its upper bound, so
        /// delays range from 1000 to 3999 ms.
        /// </summary>
        private static Task ReadRetryDelayAsync(CancellationToken cancellationToken)
        {
            return Task.Delay(
                RandomReadFailureRetry.Next(MinReadFailureRetryDelay,
                    MaxReadFailureRetryDelay), cancellationToken);
        }

        /// <summary>
        /// The returned task completes once all configurations published so far are mounted and
        /// bound.
        /// </summary>
        public Task WaitForConfiguration()
        {
            return publishConfigsTask;
        }

        private static Session ParseSessionJson(StreamData streamData)
        {
            // Any exception from parsing JSON should be treated like a dropped connection: just drop the data
            try
            {
                var session = JsonConvert.DeserializeObject<Session>(streamData.SessionJson, JsonSettings);
                if (session == null)
                {
                    throw new RTADataException("Unexpected empty Session JSON from RTA web socket");
                }
                return session;
            }
            catch (JsonException ex)
            {
                throw new RTADataException("Failed to parse Session JSON from RTA web socket\n" + streamData.SessionJson, ex);
            }
        }

        private sealed class StreamSessionState
        {
            public StreamPlan Plan { get; } = new StreamPlan();

            /// <summary>
            /// The field is volatile because the stream loop, the dispose callback and subscription
            /// updates read and replace the stream from different threads.
            /// </summary>
            private volatile IRTAStreamSession streamSession;

            public IRTAStreamSession StreamSession {
                get => streamSession;
                set => streamSession = value;
            }
        }

        private async Task StreamReadLoop(string identity, StreamSessionState state)
        {
            Log.Info("RTA stream session '{0}' network loop running", identity);
            var plan = state.Plan;
            var sessionClient = services.RTAClient;
            var streamClient = services.RTAStreamClient;

            // Arrange for this whole loop to be cancelled quickly after dispose
            using (var localCts = new CancellationTokenSource())
            {
                var localCancellationToken = localCts.Token;
                CancellationToken disposeCancellationToken = cts.Token;

                // On dispose, the local token gets thirty seconds before in-progress reads and
                // writes are forcibly cancelled, giving a clean protocol close time to finish. The
                // close is started on the thread pool so the callback returns immediately.
                using (disposeCancellationToken.Register(() =>
                         {
                             // Start cancellation. New stream writes or reads will fail quickly, or in-progress read
                             // may complete or be cancelled. Avoid a race with 'finally' below, and include a best
                             // effort to clean up correctly.
                             localCts.CancelAfter(30000);
                             var stream = state.StreamSession;
                             if (stream != null)
                             {
                                 Log.Info("RTA stream session '{0}' close requested", identity);
                                 // We must abort the session 'cleanly'
                                 // via RTA protocol, even though we are
                                 // cancelling it now for speed (these are not
                                 // 'atomic'; if this opens the race window,
                                 // it is no worse than the Dispose now is)
                                 _ = Task.Run(async () =>
                                 {
                                     try
                                     {
                                         // Ignore the result
                                         await stream.CloseAsync(localCancellationToken).ConfigureAwait(false);
                                     }
                                     catch (Exception ex)
                                     {
                                         Log.Error(ex, "RTA stream session '{0}' close request failed", identity);
                                         // ignore
                                     }
                                 }).ConfigureAwait(false);
                             }
                         }))
                {
                    try
                    {
                        // We want this loop to run as long as either the client session or the mount are alive; in the
                        // unlikely (presently impossible) situation where the client session is not disposed but the mount
                        // wants to continue updating, our best approach to avoid writer starvation is to limit the amount
                        // of time spent in back off so that the majority of the delay is spent reading from the web
                        // socket.
                        while (!cts.IsCancellationRequested)
                        {
                            IRTAStreamSession stream = state.StreamSession;
                            try
                            {
                                // A missing stream gets a five second back-off before every
                                // reconnection attempt, including the first attempt after
                                // bootstrap failed to provide a stream. The back-off waits on the
                                // dispose token, so shutdown ends it immediately.
                                while (stream == null)
                                {
                                    // Before we try to open the stream, wait in readiness for a failure. Some failures
                                    // are due to timeouts, so this is also a (crude) heartbeat - eventually we will have
                                    // a watchdog timer to exit 'stuck' sessions
                                    Log.Debug("RTA stream session '{0}' in back-off for {1} ms", identity, 5000);
                                    await Task.Delay(5000, disposeCancellationToken).ConfigureAwait(false);
                                    Log.Debug("RTA stream session '{0}' is retrying", identity);
                                    var (session, newStream) = await OpenSessionAndStreamAsync(
                                                 identity, sessionClient, streamClient, disposeCancellationToken)
                                             .ConfigureAwait(false);
                                    stream = newStream;
                                    // A session that reached Complete while disconnected no longer
                                    // needs streaming, so the loop exits for good.
                                    if (session.State >= SessionState.Complete)
                                    {
                                        // For simplicity just shut it down, if it did not immediately
                                        // transition to closed from open.
                                        Log.Info("RTA stream session '{0}' is available after retry but not required: service session state is {1}", identity, session.State);
                                        return;
                                    }
                                    state.StreamSession = stream;
                                }

                                // After we connect, either subscribe to our needs, or kick off the API trigger to
                                // discover them and subscribe subsequently
                                if (stream != null)
                                {
                                    // Every new connection starts with the full accumulated
                                    // subscription, because subscriptions do not survive a
                                    // reconnect.
                                    await stream.SubscribeAsync(
                                        state.Plan.MakeFullSubscription(),
                                        localCancellationToken).ConfigureAwait(false);
                                }

                                StreamDataBurst burst;
                                // Reads use the local token, not the dispose token, so a read in
                                // progress can still drain during the thirty second grace period
                                // after dispose.
                                while ((burst = await stream.ReadAsync(localCancellationToken).ConfigureAwait(false)) != null)
                                {
                                    if (Log.IsTraceEnabled())
                                    {
                                        Log.Trace("RTA stream session '{0}' msg: {1}", identity, burst);
                                    }

                                    foreach (var streamData in burst.Data)
                                    {
                                        switch (streamData.DataCase)
                                        {
                                            case StreamData.DataOneofCase.SessionJson:
                                            {
                                                var streamedSession = ParseSessionJson(streamData);
                                                mountedSessionAccess.UpdateSession(streamedSession);
                                                break;
                                            }
                                            case StreamData.DataOneofCase.TimeRange:
                                            {
                                                var timeRange = streamData.TimeRange;
                                                mountedSessionAccess.ExtendTimeRange(timeRange);
                                                break;
                                            }
                                            case StreamData.DataOneofCase.TimestampedData:
                                            {
                                                var tData = streamData.TimestampedData;
                                                // Each data message waits until its server channel
                                                // has a local offset, which may depend on
                                                // configuration that has not yet been published.
                                                var id = await plan.ResolveLocalChannelOffsetAsync(tData.ChannelId).ConfigureAwait(false);
                                                mountedSessionAccess.AddTimestampedData(tData, id);
                                                break;
                                            }
                                            case StreamData.DataOneofCase.PeriodicData:
                                            {
                                                var pData = streamData.PeriodicData;
                                                var id = await plan.ResolveLocalChannelOffsetAsync(pData.ChannelId).ConfigureAwait(false);
                                                mountedSessionAccess.AddPeriodicData(pData, id);
                                                break;
                                            }
                                            case StreamData.DataOneofCase.RowData:
                                            {
                                                var rData = streamData.RowData;
                                                var id = await plan.ResolveLocalChannelOffsetAsync(rData.ChannelIds).ConfigureAwait(false);
                                                mountedSessionAccess.AddRowData(rData, id);
                                                break;
                                            }
                                            case StreamData.DataOneofCase.Event:
                                                // Resolve the event definitions, then distribute the event to the mount
                                                await plan.ResolveEventsAsync().ConfigureAwait(false);
                                                mountedSessionAccess.AddEvent(streamData.Event);
                                                break;
                                        }
                                    }
                                }

                                Log.Info("RTA stream session '{0}' connection closing", identity);
                            }
                            catch (TaskCanceledException)
                            {
                                Log.Info("RTA stream session '{0}' network loop shutdown requested while waiting to retry connection", identity);
                                break;
                            }
                            catch (OperationCanceledException)
                            {
                                Log.Warn("RTA stream session '{0}' network loop shutdown requested and exceeded timeout for clean shutdown ({1} ms)", identity, 30000);
                                break;
                            }
                            catch (WebSocketException ex)
                            {
                                Log.Error(ex, "RTA stream session '{0}' temporary failure", identity);
                                // This was probably a connection failure.
                            }
                            catch (IOException ex)
                            {
                                // Encountered this when RTA crashed. Google suggests one reason for these is data transfer size,
                                // which might be a relevant since it indicates one of our messages was too large.
                                Log.Error(ex, "RTA stream session '{0}' temporary failure", identity);
                            }
                            catch (RTAWebSocketServerException ex)
                            {
                                Log.Error(ex, "RTA stream session '{0}' server closed the connection: {1} {2}", identity, ex.CloseStatus, ex.CloseStatusDescription);
                            }
                            finally
                            {
                                if (stream != null)
                                {
                                    // Cannot use the dispose token, as it is immediately closed (most of the time)
                                    try
                                    {
                                        // The token comes from its own five second source because
                                        // the dispose token is usually already cancelled by this
                                        // point. StreamSession is cleared first, so the dispose
                                        // callback does not close the same stream again.
                                        using (var closeCts = new CancellationTokenSource(5000))
                                        {
                                            state.StreamSession = null;
                                            await stream.CloseAsync(closeCts.Token).ConfigureAwait(false);
                                            stream.Dispose();
                                        }
                                    }
                                    catch (TaskCanceledException)
                                    {
                                        Log.Warn("RTA stream session '{0}' web socket close timed out", identity);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Warn(ex, "RTA stream session '{0}' web socket did not close cleanly", identity);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(ex, "RTA stream session '{0}' network loop failure", identity);
                    }
                    finally
                    {
                        Log.Info("RTA stream session '{0}' network loop shutdown", identity);
                    }
                }
            }
        }
    }
}
