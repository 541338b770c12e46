/*
 * Builds, for each recording session, a SQL Race session and the set of writers, config
 * processors, data handlers and a committing buffer that serve it, then returns them bundled in
 * one session wrapper. The session manager, configuration set manager wrapper, configuration data
 * access and default conversion are created on the first Create call and reused by every later
 * call, as is the single channel id counter made in the constructor. Each call picks the session
 * name and details from writing config flags, creates the session, and wires packet handling from
 * the packet container handler through mappers into the committer buffer and writers. Any failure
 * during creation is logged and rethrown.
 */
using System;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Buffers;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Handlers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.PromMetrics;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Repositories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers;
using PRIDETIX.SqlRace.Domain;
using ApplicationGroupFactory = MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories.ApplicationGroupFactory;
using ChannelFactory = MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories.ChannelFactory;
using ErrorDefinitionFactory = MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories.ErrorDefinitionFactory;
using EventDefinitionFactory = MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories.EventDefinitionFactory;
using IConfigurationSetManagerWrapper = MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.IConfigurationSetManagerWrapper;
using ParameterDefinitionFactory = MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories.ParameterDefinitionFactory;
using ParameterFactory = MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories.ParameterFactory;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace;

internal class SqlRaceSessionWrapperFactory : Abstractions.ISqlRaceSessionWrapperFactory
{
    private readonly WritingConfig writingConfig;
    private readonly MELRONIX.DataPlatforms.Abstractions.Logging.ILogger logger;
    private readonly IDataFormatInfoProvider dataFormatInfoProvider;
    private readonly IDataFeeder dataFeeder;
    private readonly ISessionStateChangeNotifier sessionStateChangeNotifier;
    private SessionManager sessionManager;
    private IConfigurationSetManagerWrapper configurationSetManagerWrapper;
    private IConfigurationDataAccess configurationDataAccess;
    private RationalConversion defaultConversion;
    /// <summary>
    /// One counter for the factory's lifetime, handed to each session's ChannelIdFactory and
    /// ConfigProcessor, so channel ids are not restarted per session.
    /// </summary>
    private readonly ChannelIdCounter channelIdCounter; 
    public SqlRaceSessionWrapperFactory(WritingConfig writingConfig, MELRONIX.DataPlatforms.Abstractions.Logging.ILogger logger, IDataFormatInfoProvider dataFormatInfoProvider, IDataFeeder dataFeeder, ISessionStateChangeNotifier sessionStateChangeNotifier)
    {
        this.writingConfig = writingConfig;
        this.logger = logger;
        this.dataFormatInfoProvider = dataFormatInfoProvider;
        this.dataFeeder = dataFeeder;
        this.sessionStateChangeNotifier = sessionStateChangeNotifier;
        // These four stay null until Create fills them with ??=, so they are built only when the
        // first session is requested and then shared by all sessions.
        sessionManager = null;
        configurationSetManagerWrapper = null;
        defaultConversion = null;
        channelIdCounter = new ChannelIdCounter();
        configurationDataAccess = null;
    }
    
    public Abstractions.Session.ISqlRaceSessionWrapper Create(RecorderSessionInfo sessionInfo)
    {
        try
        {
            string sessionName;
            // With the stream identifier flag set, an empty identifier becomes "Untitled";
            // otherwise the configured identifier text is used.
            if (writingConfig.UseStreamApiSessionIdentifier){
                sessionName = sessionInfo.Identifier == "" ? "Untitled" : sessionInfo.Identifier;
            }
            else if (sessionInfo.Type == "Session") {
                sessionName = writingConfig.SessionIdentifierText;
            }
            else
            {
                // Non-"Session" types get a suffix, for example text "Rec", type "VirtualSession"
                // and version 7 give "Rec.VIRT.007", since D3 pads the version to three digits.
                var sessionType = sessionInfo.Type == "VirtualSession" ? "VIRT" : sessionInfo.Type;
                sessionName =$"{writingConfig.SessionIdentifierText}.{sessionType}.{sessionInfo.Version:D3}";
            }

            var sessionKey = SELNEVO.Core.SessionKey.NewKey();
            var plannedStartUtc = DateTime.Now;

            // A one-to-one conversion shared through ConfigurationDataAccess for every session.
            defaultConversion ??=  RationalConversion.CreateSimple1To1Conversion("DefaultConversion", "", "%5.2f");
            
            sessionManager ??= SessionManager.CreateSessionManager();
            
            // The order matters: the data access below needs both this wrapper and the default
            // conversion to exist already.
            configurationSetManagerWrapper ??= new ConfigurationSetManagerWrapper(new ConfigurationSetManager(), writingConfig.ConnectionString);
            
            configurationDataAccess ??= new ConfigurationDataAccess(configurationSetManagerWrapper,defaultConversion, logger);

            // The team id is generated by the session manager; the last two arguments are passed
            // as empty strings.
            var sessionWrapper = new ClientSessionWrapper(sessionManager.CreateSessionWithGeneratedTeamId(writingConfig.ConnectionString, sessionKey, sessionName, plannedStartUtc, sessionInfo.Type, "", "")); 
            
            // With the flag set the incoming details are written as received; otherwise a copy
            // keeps key, type, source, version, historical flag, offset and associated keys but
            // swaps in the configured identifier and session details.
            if (writingConfig.UseStreamApiSessionDetails)
            {
                Writers.SessionDetailWriter.UpdateSessionDetails(sessionWrapper, sessionInfo);
            }
            else
            {
                var newSessionInfo = new RecorderSessionInfo(sessionInfo.SessionKey, writingConfig.UseStreamApiSessionIdentifier ? sessionInfo.Identifier : writingConfig.SessionIdentifierText, sessionInfo.Type, sessionInfo.DataSource, sessionInfo.Version, sessionInfo.Historical, writingConfig.SessionDetails, sessionInfo.UtcOffset, sessionInfo.AssociateSessionKeys);
                Writers.SessionDetailWriter.UpdateSessionDetails(sessionWrapper, newSessionInfo);
            }

            var sessionConfig = new SqlRaceSessionConfig(sessionWrapper);

            // One writer per data kind, all writing to the same session wrapper and combined
            // behind a single SqlRaceWriter.
            var sqlRaceWriter = new SqlRaceWriter(
                new EventSqlRaceWriter(sessionWrapper, logger),
                new PeriodicSqlRaceWriter(sessionWrapper, logger),
                new RowSqlRaceWriter(sessionWrapper, logger),
                new MarkerSqlRaceWriter(sessionWrapper, logger),
                new LapSqlRaceWriter(sessionWrapper, logger, 10),
                new ErrorSqlRaceWriter(sessionWrapper, logger),
                new RawCanSqlRaceWriter(sessionWrapper, logger),
                new SynchroSqlRaceWriter(sessionWrapper, logger),
                logger);

            // This repository is shared by the group definition provider, the configuration
            // handler and the error data handler, so all three read the same definitions.
            var configDefinitionRepository = new ConfigDefinitionRepository(); 
            var channelFactory = new ChannelFactory(new ChannelIdFactory(channelIdCounter));
            var parameterFactory = new ParameterFactory();
            var conversionFactory = new ConversionFactory();
            var groupDefinitionProvider = new GroupDefinitionProvider(configDefinitionRepository, logger);

            var parameterDefinitionFactory = new ParameterDefinitionFactory(channelFactory, parameterFactory, conversionFactory);
            var errorDefinitionFactory = new ErrorDefinitionFactory(channelFactory, parameterFactory);
            var eventDefinitionFactory = new EventDefinitionFactory(conversionFactory);
            var applicationFactory = new ApplicationGroupFactory(new SqlRaceConfigProcessor.Factories.ParameterGroupFactory());
            
            // The processor gets the shared channel id counter and the lazily built configuration
            // data access alongside the per-session factories.
            ConfigProcessor configProcessor = new ConfigProcessor(
                sessionConfig,
                parameterDefinitionFactory,
                errorDefinitionFactory,
                eventDefinitionFactory,
                applicationFactory,
                sessionWrapper,
                logger,
                groupDefinitionProvider,
                channelIdCounter,
                configurationDataAccess);


            var configurationHandler = new ConfigurationHandler(configDefinitionRepository, configProcessor, logger);

            // Each session gets its own cancellation source; the same committer is passed to the
            // processed packet handler and to the returned wrapper.
            var dataCommitter = new SqlRaceDataCommitterBuffer(new System.Threading.CancellationTokenSource(), sqlRaceWriter, sessionWrapper, logger,  new RecordingServiceMetricsUpdater(), sessionInfo.SessionKey, sessionInfo.DataSource);
            
            // Built from the session's UTC offset and shared by every mapper below and by the
            // returned wrapper, so all packet kinds use the same time mapping.
            var timestampMapper = new TimestampMapper(sessionInfo.UtcOffset);

            // Each packet kind has its own handler and mapper; configuration packets go to the
            // configuration handler, and the processed container handler gets a retry buffer, the
            // same configuration handler and the committer.
            var packetContainerHandler = new PacketContainerHandler(
            new PeriodicDataHandler(sessionConfig, dataFormatInfoProvider, new PeriodicPacketToSqlRaceParameterMapper(logger, timestampMapper), logger),
            new RowDataHandler(sessionConfig, dataFormatInfoProvider, new RowPacketToSqlRaceParameterMapper(logger, timestampMapper)),
            new MarkerDataHandler(new MarkerPacketToSqlRaceMarkerMapper(timestampMapper)),
            new EventDataHandler(sessionConfig, dataFormatInfoProvider, new EventPacketToSqlRaceEventMapper(logger, timestampMapper)),
            new ErrorDataHandler(sessionConfig, configProcessor, new ErrorPacketToSqlRaceErrorMapper(logger, timestampMapper), configDefinitionRepository), 
            new RawCanDataHandler(new RawCanPacketToSqlRaceRawCanMapper(logger, timestampMapper)),
            new SynchroDataHandler(sessionConfig, dataFormatInfoProvider, new SynchroPacketToSqlRaceSynchroMapper(logger, timestampMapper)),
            configurationHandler,
            logger, 
            sessionStateChangeNotifier, sessionInfo.SessionKey,
            new ProcessedPacketContainerHandler(
                new RetryBuffer<IPacketContainer>(),
                configurationHandler,
                dataCommitter));

            logger.Info($"New SqlRaceSession is created with name {sessionName}.");

            // The returned wrapper also receives the data feeder, writing config and original
            // session info, not the rewritten copy.
            return new SqlRaceSessionWrapper(sessionWrapper, packetContainerHandler, dataFeeder, logger, writingConfig, dataCommitter, timestampMapper, sessionInfo);
        }
        catch (Exception e)
        {
            // The exception is rethrown unchanged; shared fields already set by ??= before the
            // failure stay set for the next call.
            logger.Error($"Can not create a session:{e}");
            throw;
        }
    }
}
