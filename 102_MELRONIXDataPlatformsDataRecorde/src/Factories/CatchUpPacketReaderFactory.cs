/*
 * Builds catch-up packet readers on top of a packet-reading module API that it gets from the
 * support library, and tracks whether that API is held. Initialise must succeed before Create can
 * be used. Create asks the API for a live service in periodic catch-up mode and wraps the returned
 * service, together with the handler provider, notifier and logger, in a CatchUpPacketReader. Stop
 * drops the API reference and clears the flag, so Create throws until Initialise runs again.
 */
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Providers;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories;

internal class CatchUpPacketReaderFactory : ICatchUpPacketReaderFactory, IStreamApiReaderModuleService
{
    private readonly ISupportLibApi supportLibApi;
    private readonly IPacketHandlerProvider packetHandlerProvider;
    private readonly ILogger logger;

    /// <summary>
    /// Stays null until Initialise obtains an API. Create checks it as well as IsInitialised.
    /// </summary>
    private IPacketReadingModuleApi packetReadingModuleApi = null;

    public CatchUpPacketReaderFactory(ISupportLibApi supportLibApi,
        IPacketHandlerProvider packetHandlerProvider,
        ILogger logger)
    {
        this.supportLibApi = supportLibApi;
        this.packetHandlerProvider = packetHandlerProvider;
        this.logger = logger;
        IsInitialised = false;
    }

    public bool IsInitialised { get; private set; }

    public ICatchUpPacketReader Create(string dataSource, string sessionKey, IStreamNotifier streamNotifier)
    {
        if (!IsInitialised || packetReadingModuleApi == null)
        {
            throw new InvalidOperationException("Catch up packet factory is not initialised.");
        }
        // A retry interval of 1000 is passed to the module. Every reader this factory makes uses
        // the periodic catch-up reading type.
        var result = packetReadingModuleApi.CreateLiveService(dataSource, sessionKey,
            LiveReadingType.PeriodicCatchup, retryInterval: 1000);

        // A failed result and a successful result with no data are treated the same way, and both
        // throw.
        if (!result.Success || result.Data == null)
        {
            throw new InvalidOperationException("Failed to create packet reader service.");
        }

        return new CatchUpPacketReader(result.Data, packetHandlerProvider, streamNotifier, logger, sessionKey, dataSource);
    }

    public void Initialise()
    {
        // Repeated calls keep the API that is already held.
        if (IsInitialised)
        {
            return;
        }

        IPacketReadingModuleApi api = supportLibApi.GetReadingPacketApi();

        // When the support library has no API, the flag stays false and nothing is stored, so a
        // later Initialise call can try again.
        if (api == null)
        {
            IsInitialised = false;
            return;
        }
        
        packetReadingModuleApi = api;
        IsInitialised = true;
    }

    public void Stop()
    {
        if (!IsInitialised)
        {
            return;
        }
        
        packetReadingModuleApi = null;
        IsInitialised = false;
    }
}
