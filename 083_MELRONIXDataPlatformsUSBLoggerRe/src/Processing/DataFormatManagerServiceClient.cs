/*
 * Assigns numeric format ids to event keys and parameter lists for each data source, and resolves
 * those ids back to what they stand for. Each lookup method locks, returns the cached id if the
 * (source, key) pair has been seen before, and otherwise draws a fresh ulong from the key
 * generator. A new id is stored in a forward and a reverse dictionary, so later reverse lookups
 * can resolve it. Event and parameter tables use separate locks, so the two kinds never wait on
 * each other.
 */
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing;

internal sealed class DataFormatManagerServiceClient
    : IDataFormatManagerServiceClient, IDataFormatInfoProvider
{
    private readonly IKeyGeneratorService keyGeneratorService;
    /// <summary>
    /// Reverse table for events, holding (source, id) to event key; it is filled only when an id is
    /// generated, together with the forward table below.
    /// </summary>
    private readonly Dictionary<(string dataSource, ulong eventDataFormat), string> evenInfoDic = new();
    private readonly Dictionary<(string dataSource, ulong eventDataFormat), IReadOnlyList<string>> paramInfoDic = new();
    private readonly Dictionary<(string dataSource, string eventKey), ulong> evenIdDic = new();
    private readonly Dictionary<(string dataSource, string paramKey), ulong> paramIdDic = new();
    private readonly object eventLock = new();
    private readonly object paramLock = new();

    public DataFormatManagerServiceClient(IKeyGeneratorService keyGeneratorService)
        => this.keyGeneratorService = keyGeneratorService;

    public ulong GetEventDataFormatId(string dataSource, string eventKey)
    {
        lock (eventLock)
        {
            var key = (dataSource, eventKey);

            // A repeat key returns the same id, so the same event key under the same source is
            // numbered only once.
            if (evenIdDic.TryGetValue(key, out ulong eventDataFormat))
            {
                return eventDataFormat;
            }

            eventDataFormat = keyGeneratorService.GenerateUlongKey();
            // Dictionary.Add throws if the generator returns an id that is already stored for this
            // source, and then the forward entry below is not added.
            evenInfoDic.Add((dataSource, eventDataFormat), eventKey);
            evenIdDic.Add(key, eventDataFormat);

            return eventDataFormat;
        }
    }

    public string GetEventIdentifier(string dataSource, ulong dataFormat)
    {
        lock (eventLock)
        {
            // An id that was never issued for this source yields an empty string rather than an
            // exception.
            return evenInfoDic.GetValueOrDefault((dataSource, dataFormat), "");
        }
    }

    public ulong GetParameterDataFormatId(string dataSource, IReadOnlyList<string> parameters)
    {
        lock (paramLock)
        {
            // The list is flattened into one comma-joined string, so order matters: ["a","b"] and
            // ["b","a"] get different ids.
            var key = (dataSource, string.Join(',', parameters));

            if (paramIdDic.TryGetValue(key, out ulong paramId))
            {
                return paramId;
            }

            paramId = keyGeneratorService.GenerateUlongKey();
            paramInfoDic.Add((dataSource, paramId), parameters);
            paramIdDic.Add(key, paramId);

            return paramId;
        }
    }

    public IReadOnlyList<string> GetParametersList(string dataSource, ulong dataFormat)
    {
        lock (paramLock)
        {
            // An unknown (source, id) pair yields an empty list.
            return paramInfoDic.TryGetValue((dataSource, dataFormat), out var result) ? result : [];
        }
    }
}
