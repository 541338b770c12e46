/*
 * Hands out parameter data access objects (PDAs) for a session held on a remote server and keeps
 * each one in a table keyed by its context key. ConfigureSession must run first, because every PDA
 * is built against the session and counters it stores. Function and filter parameters go to the
 * function PDA provider; all other parameters become RemoteParameterDataAccess objects. These draw
 * client channels from a round-robin pool of at most 50 per-session channel keys. Each channel is
 * subscribed for socket errors once and unsubscribed on error or dispose, and Dispose disposes the
 * stored PDAs and closes every pooled key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Functions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;
using PRIDETIX.SqlRace.Domain.Parameters;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    internal class RemotePdaController : IPdaController
    {
        /// <summary>
        /// Both buffer sizes are 81920 bytes and go with every channel request from
        /// GetClientChannel.
        /// </summary>
        private const int MessageBufferSize = 81920;
        private const int SocketBufferSize = 81920;
        /// <summary>
        /// Caps the channel index, so a session's pool uses at most keys PDA0 through PDA49.
        /// </summary>
        private const int MaxPdaSocketCount = 50;

        private readonly object locker = new object();
        /// <summary>
        /// Keyed by context key, so a new PDA with a key already present replaces the earlier
        /// entry. The count of entries also bounds the channel index.
        /// </summary>
        private readonly IDictionary<string, ParameterDataAccessBase> activePdas;
        /// <summary>
        /// Works as a set of the channels that currently carry the error handler, so each channel
        /// is subscribed only once.
        /// </summary>
        private readonly ConcurrentDictionary<IClientChannel, bool> subscribedChannels = new ConcurrentDictionary<IClientChannel, bool>();

        private readonly IRemoteConnectionManager remoteConnectionManager;
        private readonly IFunctionPdaProvider functionPdaProvider;

        private PdaCounters pdaCounters;
        private Session activeSession;
        private int currentPdaIndex;

        private readonly IParameterValueObjectPool parameterValueObjectPool;

        public RemotePdaController()
        {
            remoteConnectionManager = ServiceLocator.GetInstance<IRemoteConnectionManager>();
            parameterValueObjectPool = ServiceLocator.GetInstance<IParameterValueObjectPool>();
            functionPdaProvider = ServiceLocator.GetInstance<IFunctionPdaProvider>();
            activePdas = new Dictionary<string, ParameterDataAccessBase>();
        }

        private bool Disposed { get; set; }

        private void CleanupActivePdas()
        {
            foreach (var pda in activePdas.Values)
            {
                pda.SafeDispose();
            }

            activePdas.Clear();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Must be called before any CreatePda, because CreateRemotePda reads the session and
        /// counters stored here.
        /// </summary>
        public void ConfigureSession(Session session, PdaCounters counters, PdaExecutionTimingsCountersBase pdaExecTimeCounters, PdaExecutionTimingsCountersBase virtualPdaExecTimingsCounters)
        {
            pdaCounters = counters;
            activeSession = session;
            functionPdaProvider.Configure(activeSession, pdaCounters, pdaExecTimeCounters);
        }

        public ParameterDataAccessBase CreatePda(string parameterIdentifier)
        {
            return CreateRemotePda(parameterIdentifier);
        }

        /// <summary>
        /// Unlike the Parameter overload, this takes the channel list as given, with no session or
        /// channel check.
        /// </summary>
        public ParameterDataAccessBase CreatePda(string parameterIdentifier, IReadOnlyList<uint> channelIds)
        {
            var pda = CreateRemotePda(parameterIdentifier);
            pda.UserSpecifiedChannels = channelIds;
            pda.UseSubSampledChannels = false;
            return pda;
        }

        public void InvalidateAllPreviouslyRequestedDataFor(IFunctionParameter functionParameter)
        {
            functionPdaProvider.InvalidateDataAccess(functionParameter);
        }

        private void Dispose(bool disposing)
        {
            if (Disposed)
            {
                return;
            }

            if (disposing)
            {
                // Taken before the cleanup clears the table. Channel indices stay below the PDA
                // count, or at 0 when there are no PDAs, so closing keys 0 through this count
                // covers every key handed out; with 3 PDAs, keys PDA0 to PDA3 are closed.
                int maxIndex = activePdas.Count;

                CleanupActivePdas();

                foreach (var channel in subscribedChannels.Keys)
                {
                    channel.ErrorOccurred -= OnClientChannelErrorOccurred;
                }

                subscribedChannels.Clear();

                // The manager's result for one close is passed into the call for the next key,
                // starting with true.
                bool isFirstCall = true;

                for (int i = 0; i <= maxIndex; ++i)
                {
                    string clientChannelKey = ConstructPdaClientChannelKey(i);
                    isFirstCall = remoteConnectionManager.CloseClientChannel(clientChannelKey, isFirstCall);
                }
            }

            Disposed = true;
        }

        /// <summary>
        /// Rejects a null parameter, a session without a primary channel reader, and a channel list
        /// that is empty or names channels the parameter lacks. It then pins the PDA to those
        /// channels with subsampling turned off.
        /// </summary>
        public ParameterDataAccessBase CreatePda(Parameter parameter, IReadOnlyList<uint> channelIds)
        {
            ValidationHelper.ValidateForNull(parameter, nameof(parameter));
            CheckSessionLoaded();
            ValidateChannels(parameter, channelIds);

            var pda = CreateRemotePda(parameter.Identifier);
            pda.UserSpecifiedChannels = channelIds;
            pda.UseSubSampledChannels = false;
            return pda;
        }

        public ParameterDataAccessBase CreatePda(ParameterBase parameter, StatisticOption trendStatisticOption = StatisticOption.None)
        {
            ValidationHelper.ValidateForNull(parameter, nameof(parameter));
            CheckSessionLoaded();

            return CreateRemotePda(parameter.Identifier);
        }

        public void RecreateSourceDataContextsInAllPdasFor(IFunctionParameter functionParameter)
        {
            functionPdaProvider.RecreateDataAccess(functionParameter);
        }

        private ParameterDataAccessBase CreateRemotePda(string parameterIdentifier)
        {
            ParameterDataAccessBase parameterDataAccess;
            string pdaKey;
            // The function branch is chosen by the session parameter's type, while the filter
            // branch is chosen by the parsed identifier's type and only for non-function
            // parameters.
            var parsedIdentifier = ParameterIdentifierParser.Parse(parameterIdentifier);

            var parameter = activeSession.GetParameter(parsedIdentifier.ParameterIdentifier);

            if (parameter is FunctionParameter functionParam)
            {
                parameterDataAccess = functionPdaProvider.CreatePda(functionParam, StatisticOption.None);
                pdaKey = parameterDataAccess.ContextKey(parameterIdentifier);
            }
            else if (parsedIdentifier is ParsedFilterParameterIdentifier filteredParameter)
            {
                var filterPda = functionPdaProvider.CreateFilterPda(parameter, filteredParameter);
                pdaKey = filterPda.ContextKey(parameterIdentifier);
                parameterDataAccess = filterPda;
            }
            else
            {
                // Falls back to the identifier as given when the session has no parameter for it.
                var actualParameter = parameter?.Identifier ?? parameterIdentifier;
                // This call moves the round-robin index forward. The new PDA also receives
                // GetClientChannel as a delegate, so it can draw more channels from the same pool
                // later.
                var clientChannel = GetClientChannel();

                // A virtual parameter named without a colon gets the ":VIRT" suffix only when the
                // channel lacks support for virtual names without an app name; on such a channel X
                // becomes X:VIRT.
                if (parameter is VirtualParameter && !parameterIdentifier.Contains(":"))
                {
                    if (!clientChannel.IsMessageSupported(MessageEntityType.DummyMessageIsVirtualWithoutAppNameSupported))
                    {
                        actualParameter += ":VIRT";
                    }
                }

                var remoteParameterDataAccess = new RemoteParameterDataAccess(activeSession, actualParameter, pdaCounters, GetClientChannel, parameterValueObjectPool);
                pdaKey = remoteParameterDataAccess.GetContextKey();
                parameterDataAccess = remoteParameterDataAccess;
            }

            lock (locker)
            {
                activePdas[pdaKey] = parameterDataAccess;
            }

            return parameterDataAccess;
        }

        private IClientChannel GetClientChannel()
        {
            // The index moves forward but not past the PDA count, and wraps to 0 on reaching that
            // count or 50. With 3 PDAs, calls starting from index 1 yield 2, then 0, then 1; with
            // no PDAs it stays 0. During CreateRemotePda the new PDA is not counted yet.
            currentPdaIndex = Math.Min(currentPdaIndex + 1, activePdas.Count);
            if (currentPdaIndex >= MaxPdaSocketCount || currentPdaIndex >= activePdas.Count)
            {
                currentPdaIndex = 0;
            }

            string clientChannelKey = ConstructPdaClientChannelKey(currentPdaIndex);
            var clientChannel = remoteConnectionManager.GetClientChannel(activeSession.SessionContext.ConnectionContext, clientChannelKey, MessageBufferSize, SocketBufferSize);
            // Adds the handler only the first time a channel is handed out, so a reused channel
            // holds a single subscription until a socket error or dispose removes it.
            if (subscribedChannels.TryAdd(clientChannel, true))
            {
                clientChannel.ErrorOccurred += OnClientChannelErrorOccurred;
            }

            return clientChannel;
        }

        private string ConstructPdaClientChannelKey(int index)
        {
            // The key joins the index with the session context key, so sessions with different
            // context keys never share a pooled key.
            return $"PDA{index}, {activeSession.SessionContext.GetContextKey()}";
        }

        private void OnClientChannelErrorOccurred(object sender, MessagingErrorEventArgs e)
        {
            // Only client socket exceptions close the channel; other error types leave it open and
            // subscribed. Removing it from subscribedChannels lets GetClientChannel subscribe
            // again if the manager hands it out later.
            if (e.MessagingErrorEventType == MessagingErrorEventType.ClientSocketException)
            {
                var clientChannel = sender as IClientChannel;
                if (clientChannel != null)
                {
                    remoteConnectionManager.CloseClientChannelOnSocketError(clientChannel);
                    clientChannel.ErrorOccurred -= OnClientChannelErrorOccurred;
                    subscribedChannels.TryRemove(clientChannel, out _);
                }
            }
        }

        private void CheckSessionLoaded()
        {
            // Rejects PDA creation while the session has no primary channel data reader.
            ValidationHelper.ValidateForNull(activeSession.SessionChannelContext.PrimaryChannelDataReader, "Unable to return PDA - session.ChannelDataReader == null");
        }

        public void CreatePipelines()
        {
        }

        private static void ValidateChannels(Parameter parameter, IReadOnlyList<uint> channelIds)
        {
            ValidationHelper.ValidateCollectionForNullOrEmpty(channelIds, "Channels collection cannot be empty");

            // Except works as a set difference, so any supplied ID that the parameter lacks fails
            // the call, while duplicates pass. With parameter channels {1, 2}, the list {2, 3}
            // leaves 3 and throws.
            if (channelIds.Except(parameter.ChannelIds).Any())
            {
                throw new ArgumentException("Parameter does not contain list of channels supplied");
            }
        }
    }
}
