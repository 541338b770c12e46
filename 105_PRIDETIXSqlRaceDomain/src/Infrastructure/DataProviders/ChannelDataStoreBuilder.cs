/*
 * Assembles the channel data reader and writer for a session in one of three shapes. The first is
 * a mounted reader paired with an in-memory store. The second is a remote reader and writer
 * working through the remote connection manager. The third is a local reader and writer built over
 * five data providers that share one channel data stream repository. Build creates a new session
 * context first, while Rebuild reuses the one already on the session and feeds stored channel time
 * ranges into the providers. Separate resolve methods pick remote or local repositories for
 * events, errors and CAN data.
 */
using SELNEVO.RDA;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow;
using PRIDETIX.SqlRace.Domain.Remoting;
using PRIDETIX.SqlRace.Domain.Repositories;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Repositories.CAN;
using PRIDETIX.SqlRace.Domain.Repositories.Events;
using PRIDETIX.SqlRace.Domain.Repositories.Errors;
using PRIDETIX.SqlRace.Domain.Repositories.ScalarData;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using PRIDETIX.SqlRace.Domain.Repositories.SlowRowData;
using PRIDETIX.SqlRace.Common;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    internal class ChannelDataStoreBuilder
    {
        /// <summary>
        /// Shared by every provider, reader and writer built here; each local stream repository is
        /// registered with it per session.
        /// </summary>
        private readonly IMemoryManager memoryManager;
        private readonly IClientMessagingCounters clientMessagingCounters;
        /// <summary>
        /// Used, together with the messaging counters, by every remote reader, writer and
        /// repository created here.
        /// </summary>
        private readonly IRemoteConnectionManager remoteConnectionManager;

        public ChannelDataStoreBuilder(IMemoryManager memoryManager, IRemoteConnectionManager remoteConnectionManager, IClientMessagingCounters clientMessagingCounters)
        {
            this.clientMessagingCounters = clientMessagingCounters;
            this.memoryManager = memoryManager;
            this.remoteConnectionManager = remoteConnectionManager;
        }

        /// <summary>
        /// Pairs the supplied mounted reader with an in-memory reader and writer in a mounted
        /// session context.
        /// </summary>
        public ISessionChannelContext BuildFromMountedReader(Session session, MountedChannelDataReader mountedDataReader)
        {
            // The row provider sits on dummy stream and row definition repositories rather than on
            // ones resolved from the service locator.
            RowDataProvider mountedRowDataProvider = new RowDataProvider(new RowDataCache(session, new DummyChannelDataStreamRepository(), new DummyRowDefinitionRepository(), memoryManager, session.RowDataCacheCounters), session);

            // The in-memory reader and writer share this one row provider instance.
            InMemoryChannelDataReader inMemoryChannelDataReader = new InMemoryChannelDataReader(session, mountedRowDataProvider, memoryManager);
            InMemoryChannelDataWriter inMemoryChannelDataWriter = new InMemoryChannelDataWriter(session, mountedRowDataProvider, memoryManager);

            return SessionChannelContext.CreateMounted(mountedDataReader, inMemoryChannelDataReader, inMemoryChannelDataWriter);
        }

        /// <summary>
        /// Unlike BuildChannelDataStore, expects session.SessionContext to be set already and does
        /// not create a new one.
        /// </summary>
        public ISessionChannelContext RebuildChannelDataStore(Session session)
        {
            ISessionContext sessionContext = session.SessionContext;
            // A new owned stream repository is created on each call. It is given the session's
            // filestream counters and registered with the memory manager before any provider is
            // built on it.
            var channelDataStreamRepository = ServiceLocator.GetOwnedInstance<IChannelDataStreamRepository>(sessionContext);
            channelDataStreamRepository.Value.FilestreamCounters = session.FilestreamCounters;
            memoryManager.RegisterDatastreamRepository(session, channelDataStreamRepository);
            // The row provider is rebuilt before the remote check because the remote path also
            // needs it to back the in-memory reader and writer.
            RowDataProvider rowDataProvider = GetRowDataProviderBuilder(session, channelDataStreamRepository.Value).Rebuild();

            // For a remote connection, the remote pair is primary and the in-memory pair is added
            // to it. On this path no time ranges are read and no distribution provider is set.
            if (sessionContext.ConnectionContext.IsRemote)
            {
                RemoteChannelDataReader remoteChannelDataReader = new RemoteChannelDataReader(sessionContext, remoteConnectionManager, clientMessagingCounters);
                RemoteChannelDataWriter remoteChannelDataWriter = new RemoteChannelDataWriter(session, remoteConnectionManager, clientMessagingCounters);

                InMemoryChannelDataReader inMemoryChannelDataReader = new InMemoryChannelDataReader(session, rowDataProvider, memoryManager);
                InMemoryChannelDataWriter inMemoryChannelDataWriter = new InMemoryChannelDataWriter(session, rowDataProvider, memoryManager);
                return SessionChannelContext.CreateRemote(remoteChannelDataReader, remoteChannelDataWriter, inMemoryChannelDataReader, inMemoryChannelDataWriter);
            }

            // Stored time ranges per channel id, read once by session id and passed to the
            // periodic, synchro and sub-sampled rebuilds; the row and scalar rebuilds take none.
            Dictionary<uint, KeyValuePair<long, TimeRange>> channelTimeRanges = DataAccessFactory.GetInstance<IChannelMetaDataDal>(sessionContext).ReadChannelTimeRanges(session.Id);

            // Have to rebuild the periodic data first cache 
            IPeriodicDataProvider periodicDataProvider = GetPeriodicDataProviderBuilder(session, channelDataStreamRepository.Value).Rebuild(channelTimeRanges);
            ISynchroDataProvider synchroDataProvider = GetSynchroDataProviderBuilder(session, channelDataStreamRepository.Value).Rebuild(channelTimeRanges);
            ISubSampledDataProvider subSampledDataProvider = GetSubSampledDataProviderBuilder(session, channelDataStreamRepository.Value).Rebuild(channelTimeRanges);
            ScalarDataProvider scalarDataProvider = GetScalarDataProviderBuilder(session, channelDataStreamRepository.Value).Rebuild();

            // The same reader and writer go both to the distribution provider and to the returned
            // context.
            ChannelDataReader channelDataReader = new ChannelDataReader(session, periodicDataProvider, rowDataProvider, synchroDataProvider, subSampledDataProvider, memoryManager, scalarDataProvider);
            IChannelDataWriter channelDataWriter = GetChannelDataWriter(session, periodicDataProvider, rowDataProvider, synchroDataProvider, subSampledDataProvider, scalarDataProvider);
            session.DistributionProvider = new DistributionProvider(sessionContext, channelDataReader, channelDataWriter, rowDataProvider, scalarDataProvider);
            return SessionChannelContext.CreateLocalPrimary(channelDataReader, channelDataWriter);
        }

        /// <summary>
        /// Checks the write licence on every call. Without a licence it logs an info message and
        /// returns the unauthorised writer built over the same providers; otherwise it returns the
        /// normal writer.
        /// </summary>
        private IChannelDataWriter GetChannelDataWriter(Session session, IPeriodicDataProvider periodicDataProvider, IRowDataProvider rowDataProvider, ISynchroDataProvider synchroDataProvider, ISubSampledDataProvider subSampledDataProvider, IScalarDataProvider scalarDataProvider)
        {
            ISessionMetaDataDal sessionMetaDataDal = DataAccessFactory.GetInstance<ISessionMetaDataDal>(session.SessionContext);
            if (!LicenceUtilities.IsLicencedToWrite())
            {
                Log.Info(session.Key, "Adding data to the session not authorised - Invalid Licence.");
                return new UnauthorisedChannelDataWriter(session, periodicDataProvider, rowDataProvider, synchroDataProvider, subSampledDataProvider, memoryManager, sessionMetaDataDal, scalarDataProvider);
            }
            else
            {
                return new ChannelDataWriter(session, periodicDataProvider, rowDataProvider, synchroDataProvider, subSampledDataProvider, memoryManager, sessionMetaDataDal, scalarDataProvider);
            }
        }

        public ISessionChannelContext BuildChannelDataStore(ConnectionContextBase connectionContext, Session session)
        {
            // A new session context is created and stored on the session before anything else. The
            // remote check and every DataAccessFactory and ServiceLocator call below read it from
            // session.SessionContext.
            SessionContext sessionContext = new SessionContext(session, connectionContext);
            session.SessionContext = sessionContext;

            IMutableChannelDataReader remoteChannelDataReader;
            IChannelDataWriter remoteChannelDataWriter;
            // A remote session returns straight away, so no stream repository is created or
            // registered with the memory manager.
            if (session.SessionContext.ConnectionContext.IsRemote)
            {
                remoteChannelDataReader = new RemoteChannelDataReader(sessionContext, remoteConnectionManager, clientMessagingCounters);
                remoteChannelDataWriter = new RemoteChannelDataWriter(session, remoteConnectionManager, clientMessagingCounters);
                return SessionChannelContext.CreateRemotePrimary(remoteChannelDataReader, remoteChannelDataWriter);
            }

            var channelDataStreamRepository = ServiceLocator.GetOwnedInstance<IChannelDataStreamRepository>(session.SessionContext);
            channelDataStreamRepository.Value.FilestreamCounters = session.FilestreamCounters;

            memoryManager.RegisterDatastreamRepository(session, channelDataStreamRepository);

            // Providers are built in the order periodic, row, synchro, sub-sampled, scalar, all
            // over the one stream repository.
            IPeriodicDataProvider periodicDataProvider = GetPeriodicDataProviderBuilder(session, channelDataStreamRepository.Value).Build();
            RowDataProvider rowDataProvider = GetRowDataProviderBuilder(session, channelDataStreamRepository.Value).Build();
            ISynchroDataProvider synchroDataProvider = GetSynchroDataProviderBuilder(session, channelDataStreamRepository.Value).Build();
            ISubSampledDataProvider subSampledDataProvider = GetSubSampledDataProviderBuilder(session, channelDataStreamRepository.Value).Build();
            ScalarDataProvider scalarDataProvider = GetScalarDataProviderBuilder(session, channelDataStreamRepository.Value).Build();

            // Despite their names, on this path the two variables hold the local reader and
            // writer.
            remoteChannelDataReader = new ChannelDataReader(session, periodicDataProvider, rowDataProvider, synchroDataProvider, subSampledDataProvider, memoryManager, scalarDataProvider);
            remoteChannelDataWriter = GetChannelDataWriter(session, periodicDataProvider, rowDataProvider, synchroDataProvider, subSampledDataProvider, scalarDataProvider);
            session.DistributionProvider = new DistributionProvider(sessionContext, remoteChannelDataReader, remoteChannelDataWriter, rowDataProvider, scalarDataProvider);
            return SessionChannelContext.CreateLocalPrimary(remoteChannelDataReader, remoteChannelDataWriter);
        }

        /// <summary>
        /// The periodic, synchro and sub-sampled builders each get a channel metadata DAL resolved
        /// from the session context.
        /// </summary>
        private SubSampledDataProviderBuilder GetSubSampledDataProviderBuilder(Session session, IChannelDataStreamRepository channelDataStreamRepository)
        {
            return new SubSampledDataProviderBuilder(session, DataAccessFactory.GetInstance<IChannelMetaDataDal>(session.SessionContext), memoryManager, channelDataStreamRepository);
        }

        private PeriodicDataProviderBuilder GetPeriodicDataProviderBuilder(Session session, IChannelDataStreamRepository channelDataStreamRepository)
        {
            return new PeriodicDataProviderBuilder(session, DataAccessFactory.GetInstance<IChannelMetaDataDal>(session.SessionContext), memoryManager, channelDataStreamRepository);
        }

        private RowDataProviderBuilder GetRowDataProviderBuilder(Session session, IChannelDataStreamRepository channelDataStreamRepository)
        {
            // Row and scalar builders get definition repositories from the service locator instead
            // of a metadata DAL.
            IRowDefinitionRepository slowRowDataRepository = ServiceLocator.GetInstance<IRowDefinitionRepository>(session.SessionContext);
            // Sets the session's filestream counters on the repository passed in, as both build
            // paths also do before calling here.
            channelDataStreamRepository.FilestreamCounters = session.FilestreamCounters;
            return new RowDataProviderBuilder(session, channelDataStreamRepository, memoryManager, slowRowDataRepository);
        }

        private ScalarDataProviderBuilder GetScalarDataProviderBuilder(Session session, IChannelDataStreamRepository channelDataStreamRepository)
        {
            IScalarDataDefinitionRepository scalarDataRepository = ServiceLocator.GetInstance<IScalarDataDefinitionRepository>(session.SessionContext);
            return new ScalarDataProviderBuilder(session, channelDataStreamRepository, memoryManager, scalarDataRepository);
        }

        private SynchroDataProviderBuilder GetSynchroDataProviderBuilder(Session session, IChannelDataStreamRepository channelDataStreamRepository)
        {
            return new SynchroDataProviderBuilder(session, DataAccessFactory.GetInstance<IChannelMetaDataDal>(session.SessionContext), memoryManager, channelDataStreamRepository);
        }

        /// <summary>
        /// The connectionContext argument is not read. Remote or local is decided by
        /// session.SessionContext, which must already be set.
        /// </summary>
        public IEventRepository ResolveCorrectEventDataStore(ConnectionContextBase connectionContext, Session session)
        {
            if (session.SessionContext.ConnectionContext.IsRemote)
            {
                IEventRepository repository = new RemoteEventRepository(session.SessionContext, remoteConnectionManager, clientMessagingCounters);

                return repository;
            }

            // MinimumVersionToRead is parsed with the System.Version constructor, so it must be in
            // a format that constructor accepts.
            return GetLocalEventRepository(session, new Version(session.MinimumVersionToRead));
        }

        private IEventRepository GetLocalEventRepository(Session session, Version version)
        {
            // Resolved with GetInstance, not GetOwnedInstance as in the build paths.
            var channelDataStreamRepository = ServiceLocator.GetInstance<IChannelDataStreamRepository>(session.SessionContext);

            // Sessions whose minimum read version is at or above the events-in-cache version use
            // the event data store over the memory manager. Older sessions use EventCache with the
            // session's filestream counters.
            if (version >= CompatibilityChecker.VersionSupportingEventsInCache)
            {
                return new EventDataStore(session, memoryManager, channelDataStreamRepository);
            }

            return new EventCache(session.SessionContext) { FilestreamCounters = session.FilestreamCounters };
        }

        public IErrorRepository ResolveCorrectErrorDataStore(ConnectionContextBase connectionContext, Session session)
        {
            if (session.SessionContext.ConnectionContext.IsRemote)
            {
                IErrorRepository repository = new RemoteErrorRepository(session.SessionContext, remoteConnectionManager, clientMessagingCounters);

                return repository;
            }

            // Local error storage comes from the error data service factory for this session.
            return ServiceLocator.GetInstance<IErrorDataServiceFactory>().Create(session);
        }

        /// <summary>
        /// Same remote check as the event resolver; connectionContext is not read here either.
        /// </summary>
        public ICanDataRepository ResolveCorrectCanDataStore(ConnectionContextBase connectionContext, Session session)
        {
            if (session.SessionContext.ConnectionContext.IsRemote)
            {
                ICanDataRepository canRepository = new RemoteCanDataRepository(session.SessionContext, remoteConnectionManager, clientMessagingCounters);

                return canRepository;
            }

            return GetLocalCanDataRepository(session);
        }

        private ICanDataRepository GetLocalCanDataRepository(Session session)
        {
            // As for events, the stream repository is resolved with GetInstance, and the CAN data
            // store is built over it and the memory manager.
            var channelDataStreamRepository = ServiceLocator.GetInstance<IChannelDataStreamRepository>(session.SessionContext);

            return new CanDataStore(session, memoryManager, channelDataStreamRepository);
        }
    }
}
