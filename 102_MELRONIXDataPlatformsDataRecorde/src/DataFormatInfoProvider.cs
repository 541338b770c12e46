/*
 * Answers, for a data source and data format id, the event name and the parameter list, fetched
 * from a data format management service. That service is created, initialised and started by
 * Initialise. Both lookups throw InvalidOperationException until Initialise succeeds, and again
 * after Stop. Each lookup caches only a non-empty answer, so empty results are fetched again on
 * the next call.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.DataFormatInfoModule;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;

internal class DataFormatInfoProvider : IDataFormatInfoProvider, IStreamApiReaderModuleService
{
    private readonly ISupportLibApi supportLibApi;
    /// <summary>
    /// Each cache has its own lock, so event and parameter lookups do not wait on each other.
    /// </summary>
    private readonly Dictionary<(string sessionKey, ulong dataFormat), IReadOnlyList<string>> parameterListDictionary = new();
    private readonly Dictionary<(string sessionKey, ulong dataFormat), string> eventDictionary = new();
    private readonly object eventCacheLock = new();
    private readonly object parameterCacheLock = new();

    private IDataFormatManagementService? dataFormatManagementService;

    public DataFormatInfoProvider(ISupportLibApi supportLibApi)
    {
        this.supportLibApi = supportLibApi;
        IsInitialized = false;
    }

    public bool IsInitialized { get; private set; }

    public string GetEventIdentifier(string dataSource, ulong dataFormat)
    {
        lock (eventCacheLock)
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("DataFormatInfoProvider is not initialized!");
            }

            if (eventDictionary.TryGetValue((dataSource, dataFormat), out var result))
            {
                return result;
            }

            // An empty name is returned but not cached, so the next call with the same key asks
            // the service again.
            result = dataFormatManagementService?.GetEvent(dataSource, dataFormat).Data?.EventName ?? "";

            if (result != "")
            {
                eventDictionary[(dataSource, dataFormat)] = result;
            }

            return result;
        }
    }

    public IReadOnlyList<string> GetParametersList(string dataSource, ulong dataFormat)
    {
        lock (parameterCacheLock)
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("DataFormatInfoProvider is not initialized!");
            }

            if (parameterListDictionary.TryGetValue((dataSource, dataFormat), out var result))
            {
                return result;
            }

            result = dataFormatManagementService?.GetParametersList(dataSource, dataFormat).Data
                ?.ParameterList ?? Array.Empty<string>();

            // An empty list is not cached, so the service is queried again on the next call.
            if (result.Count > 0)
            {
                parameterListDictionary[(dataSource, dataFormat)] = result;
            }

            return result;
        }
    }

    public void Initialise()
    {
        // Not locked. Each failure below leaves IsInitialized false, so a later call can try
        // again.
        if (IsInitialized)
        {
            return;
        }

        var dataFormatManagerModuleApi = supportLibApi.GetDataFormatManagerApi();

        if (dataFormatManagerModuleApi == null)
        {
            IsInitialized = false;
            return;
        }

        var dataFormatManagementServiceResult = dataFormatManagerModuleApi.CreateService();

        if (!dataFormatManagementServiceResult.Success || dataFormatManagementServiceResult.Data == null)
        {
            IsInitialized = false;
            return;
        }

        dataFormatManagementService = dataFormatManagementServiceResult.Data;

        dataFormatManagementService.Initialise();
        dataFormatManagementService.Start();

        // Set only after the service has been initialised and started, so lookups never reach a
        // service that has not started.
        IsInitialized = true;
    }

    public void Stop()
    {
        if (!IsInitialized)
        {
            return;
        }

        // The caches are not cleared, so after a new Initialise, earlier answers are still served
        // from them.
        if (dataFormatManagementService != null)
        {
            dataFormatManagementService.Stop();
            dataFormatManagementService.Dispose();
        }

        IsInitialized = false;
    }
}
