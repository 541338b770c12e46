/*
 * Wires one session's essentials, main and catch-up packet readers together and moves them through
 * a forward-only lifecycle tracked in State. Start attaches the provider's filters, and when
 * catch-up is configured also the stream notifier and configuration monitor, then initialises and
 * starts both readers. When the configuration monitor reports a completed configuration packet,
 * the catch-up reader is started on the thread pool. Stop removes the same attachments, stops
 * catch-up, then stops and disposes both readers.
 */
using System;
using System.Threading.Tasks;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.Essentials;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Factories;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Monitors;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Providers;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.PacketReaderContainers;

internal class SessionPacketReaderContainer
{
    private readonly IHandler<IReceivedPacketDto> streamNotifier;
    private readonly IPacketHandlerProvider packetHandlerProvider;
    private readonly IConfigurationPacketMonitor configurationPacketMonitor;

    public SessionPacketReaderContainer(
                                        IPacketReaderService mainPacketReaderService,
                                        IEssentialsService essentialsPacketReaderService,
                                        string sessionKey,
                                        string dataSource,
                                        string sessionType,
                                        IPacketHandlerProvider packetHandlerProvider,
                                        ICatchUpPacketReader catchUpPacketReaderService,
                                        IHandler<IReceivedPacketDto> streamNotifier,
                                        IConfigurationPacketMonitor configurationPacketMonitor)
    {
        this.MainPacketReaderService = mainPacketReaderService;
        this.CatchUpPacketReaderService = catchUpPacketReaderService;
        this.streamNotifier = streamNotifier;
        this.configurationPacketMonitor = configurationPacketMonitor;
        DataSource = dataSource;
        SessionType = sessionType;
        this.EssentialsPacketReaderService = essentialsPacketReaderService;
        this.SessionKey = sessionKey;
        this.packetHandlerProvider = packetHandlerProvider;
        
        // A new container does nothing until Start; State is only ever set to Started or Stopped
        // afterwards.
        State = SessionPacketReaderContainerState.AwaitingStart;
    }

    public IPacketReaderService MainPacketReaderService { get; }

    public ICatchUpPacketReader CatchUpPacketReaderService { get; }

    public IEssentialsService EssentialsPacketReaderService { get; }

    public SessionPacketReaderContainerState State { get; private set; }

    public string SessionKey { get; }

    public string DataSource { get; }
    
    public string SessionType { get; }

    public void Start()
    {
        // Relies on enum order: once State has reached Started or any later value, a repeat call
        // returns early, so no handler is attached twice and the readers are not initialised
        // again.
        if (State >= SessionPacketReaderContainerState.Started)
        {
            return;
        }

        // Handlers are attached before Initialise and Start so the first packets the readers
        // deliver already reach the filters.
        this.EssentialsPacketReaderService.AddHandler(packetHandlerProvider.EssentialsHandlerPacketFilter);
        this.MainPacketReaderService.AddHandler(packetHandlerProvider.MainHandlerPacketFilter);
        // Catch-up wiring needs both a catch-up reader and a stream notifier; without either,
        // neither the notifier nor the configuration monitor is attached to these readers.
        if (this.CatchUpPacketReaderService != null &&
            this.streamNotifier != null)
        {
            MainPacketReaderService.AddHandler(streamNotifier);
            EssentialsPacketReaderService.AddHandler(this.configurationPacketMonitor);
        }

        // Subscribed on every path, but the handler starts catch-up only when a catch-up reader
        // exists.
        this.configurationPacketMonitor.ConfigurationPacketCompleted +=
            this.ConfigurationPacketMonitor_ConfigurationPacketCompleted;

        // Essentials is handled before main in both the initialise and the start step.
        this.EssentialsPacketReaderService.Initialise();
        this.MainPacketReaderService.Initialise();
        this.EssentialsPacketReaderService.Start();
        this.MainPacketReaderService.Start();

        State = SessionPacketReaderContainerState.Started;
    }

    public void Stop()
    {
        if (State >= SessionPacketReaderContainerState.Stopped)
        {
            return;
        }

        // Unsubscribing first stops a late configuration event from launching catch-up while the
        // readers are being torn down.
        this.configurationPacketMonitor.ConfigurationPacketCompleted -=
            this.ConfigurationPacketMonitor_ConfigurationPacketCompleted;

        this.EssentialsPacketReaderService.RemoveHandler(packetHandlerProvider.EssentialsHandlerPacketFilter);
        this.MainPacketReaderService.RemoveHandler(packetHandlerProvider.MainHandlerPacketFilter);

        // Same condition as in Start, so exactly the handlers added there are removed here.
        if (this.CatchUpPacketReaderService != null &&
            this.streamNotifier != null)
        {
            MainPacketReaderService.RemoveHandler(streamNotifier);
            EssentialsPacketReaderService.RemoveHandler(this.configurationPacketMonitor);

            this.CatchUpPacketReaderService.Stop();
        }
        
        // Each reader is stopped before it is disposed, essentials first and then main.
        this.EssentialsPacketReaderService.Stop();
        this.EssentialsPacketReaderService.Dispose();
        
        this.MainPacketReaderService.Stop();
        this.MainPacketReaderService.Dispose();
        
        State = SessionPacketReaderContainerState.Stopped;
    }

    private void ConfigurationPacketMonitor_ConfigurationPacketCompleted(object sender, EventArgs e)
    {
        if (this.CatchUpPacketReaderService != null)
        {
            // Task.Run hands the start to the thread pool and the task is not awaited, so the
            // thread raising the event returns at once.
            Task.Run(this.CatchUpPacketReaderService.Start);
        }
    }
}
