/*
 * Collects packet handling results in batches and commits their values to a SQL Race session,
 * closing the session when a batch carries an end-of-session result or when ForceStop is called.
 * Handle writes each result into an auto-start buffer, which is given this object as its consumer.
 * Consume passes items on to a time-and-size window batch processor, whose callback is Commit.
 * Commit and ForceStop both take one static semaphore, so commits and closes run one at a time
 * across every instance. After a close, the buffer and processor are nulled and sessionStopped is
 * set, so later items are dropped and later batches are ignored.
 */
using System.Linq;
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.Core.PrometheusMetrics;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Writers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.PromMetrics;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace;

internal class SqlRaceDataCommitterBuffer : ISqlRaceDataCommitterBuffer, IBufferConsumer<PacketContainerHandleResult>
{
  public SqlRaceDataCommitterBuffer(CancellationTokenSource cancellationTokenSource, ISqlRaceWriter sessionWriter,
                                    IClientSessionWrapper clientSessionWrapper, ILogger logger,
                                    IRecordingServiceMetricsUpdater recordingServiceMetricsUpdater, string streamApiSessionKey, string dataSource)
  {
    this.sessionWriter = sessionWriter;
    this.logger = logger;
    this.recordingServiceMetricsUpdater = recordingServiceMetricsUpdater;
    // Commit receives each batch. The processor shares the cancellation token source that
    // CloseSession later disposes.
    batchProcessor = new TimeAndSizeWindowBatchProcessor<PacketContainerHandleResult>(Commit,
                                                                                      cancellationTokenSource,
                                                                                      6000,
                                                                                      1);
    this.cancellationTokenSource = cancellationTokenSource;
    // Passing this instance as the consumer links Handle to Consume.
    batchingBuffer = new AutoStartBuffer<PacketContainerHandleResult>(logger, "writing_batching_buffer",
                                                                      new BufferMetricUpdater("writing_batching_buffer"),
                                                                      this);
    this.streamApiSessionKey = streamApiSessionKey;
    this.clientSessionWrapper = clientSessionWrapper;
    this.dataSource = dataSource;
  }

  public event EventHandler<string> SessionStopped;

  public async Task Consume(PacketContainerHandleResult item)
  {
    // After CloseSession nulls the processor, incoming items are silently discarded.
    batchProcessor?.Add(item);
    await Task.CompletedTask;
  }

  public void Handle(PacketContainerHandleResult packetContainerHandleResult)
  {
    batchingBuffer?.Write(packetContainerHandleResult);
  }

  /// <summary>
  /// Because the method is async void, callers cannot await the close, and exceptions are only
  /// logged here.
  /// </summary>
  public async void ForceStop()
  {
    try
    {
      // Waiting on the same semaphore as Commit stops a close from running in the middle of a
      // batch write.
      await Semaphore.WaitAsync();
      CloseSession();
    }
    catch (Exception e)
    {
      logger.Error($"Failed to stop the session due to {e}");
    }
    finally
    {
      Semaphore.Release();
    }
  }

  private async Task Commit(IReadOnlyList<PacketContainerHandleResult> packetContainerHandleResults)
  {
    try
    {
      await Semaphore.WaitAsync();
      // Batches still queued after the session closed are dropped here.
      if (sessionStopped)
      {
        return;
      }
      if (packetContainerHandleResults.Any(i => i.ResultType == HandleResultType.StartSessionResult))
      {
        logger.Info("Starting session");
      }
      // Flattens the values of all results into one list. For example, results holding 2, 0 and 5
      // values give 7 DTOs, and the commit metric rises by 7.
      var dataList = packetContainerHandleResults.SelectMany(x => x.Values).ToList();
      if (dataList.Count > 0)
      {
        recordingServiceMetricsUpdater.IncrementCommitedValues(streamApiSessionKey, dataSource, dataList.Count);
        WriteData(dataList);
      }
      // The end marker is checked after writing, so data in the same batch as the end result is
      // still written before the session closes.
      if (packetContainerHandleResults.Any(i => i.ResultType == HandleResultType.EndSessionResult))
      {
        logger.Info("closing session");
        CloseSession();
      }
    }
    catch (Exception e)
    {
      // Errors are logged and not rethrown, and the finally block still releases the semaphore.
      logger.Error($"Failed to commit to sql race due to {e}");
    }
    finally
    {
      Semaphore.Release();
    }
    await Task.CompletedTask;
  }

  /// <summary>
  /// Replaces every "%O" in the session identifier with the value of the "Unit Data Source" detail.
  /// For example, "Run_%O" with the value "A" becomes "Run_A".
  /// </summary>
  private void UpdateSessionIdentifier()
  {
    var oldIdentifier = clientSessionWrapper.SessionIdentifier;
    var sessionDataItemsCollection = clientSessionWrapper.GetSessionDetails();
    if (sessionDataItemsCollection == null)
    {
      return;
    }
    // The method returns when there is no placeholder or when the detail is missing.
    if (!oldIdentifier.Contains("%O", StringComparison.InvariantCulture) ||
        sessionDataItemsCollection.All(x => x.Name != "Unit Data Source"))
    {
      return;
    }
    // A "Unit Data Source" item is known to exist here.
    var deviceorder = (string)sessionDataItemsCollection
                      .First(x => x.Name == "Unit Data Source").Value;
    var identifier = oldIdentifier.Replace("%O", deviceorder);
    clientSessionWrapper.UpdateIdentifier(identifier);
  }

  private void WriteData(IReadOnlyList<ISqlRaceDto> dataList)
  {
    // The out lap is written before the data, so a session with no laps gets one starting at the
    // batch's first timestamp.
    var outLap = CheckAndCreateOutLap(dataList, dataSource, streamApiSessionKey);
    if (outLap != null)
    {
      sessionWriter.TryWrite(outLap);
    }
    foreach (var sqlRaceDto in dataList)
    {
      // A per-item try lets one failing DTO be logged while the rest of the batch is still
      // written.
      try
      {
        sessionWriter.TryWrite(sqlRaceDto);
      }
      catch (Exception ex)
      {
        logger.Info($"exception in writing data {ex}");
      }
    }
  }


  /// <summary>
  /// Order matters here. The identifier and first lap are fixed up before FlushData, EndData and
  /// Dispose. Only then are the buffer, processor and token source released and SessionStopped
  /// raised with the session key. A second call returns at once.
  /// </summary>
  private void CloseSession()
  {
    if (sessionStopped)
    {
      return;
    }
    UpdateSessionIdentifier();
    // If lap 0 exists, its start is moved to the session start. Otherwise a default out lap
    // starting at the session start is added.
    var firstLap = clientSessionWrapper.GetLapData(0);
    if (firstLap != null)
    {
      firstLap.StartTime = clientSessionWrapper.StartTime;
      clientSessionWrapper.UpdateLap(firstLap);
    }
    else
    {
      firstLap = new Lap(clientSessionWrapper.StartTime, 1, 3, DefaultLapName, false);
      clientSessionWrapper.AddLapData(firstLap);
    }
    clientSessionWrapper.FlushData();
    clientSessionWrapper.EndData();
    clientSessionWrapper.Dispose();
    batchingBuffer?.Stop();
    batchingBuffer = null;
    cancellationTokenSource.Dispose();
    batchProcessor = null;
    logger.Info("session closed");
    sessionStopped = true;
    SessionStopped?.Invoke(this, streamApiSessionKey);
  }

  private SqlRaceLapDto CheckAndCreateOutLap(IReadOnlyList<ISqlRaceDto> dataList, string dataSource, string sessionKey)
  {
    // An out lap is built only when the session has no laps and the batch carries no lap DTO.
    if (clientSessionWrapper.LapCount() > 0)
    {
      return null;
    }
    if (dataList.Any(x => x is ISqlRaceLapDto))
    {
      return null;
    }
    // Takes the first item's timestamp. The caller only calls this with a non-empty list, so First
    // cannot throw here.
    var minTime = dataList.Select(x => x.Timestamp).First();
    return new SqlRaceLapDto(DefaultLapName, 1, minTime, false, 3, dataSource, sessionKey);
  }

  private const string DefaultLapName = "Out Lap";

  private readonly ISqlRaceWriter sessionWriter;
  private readonly IClientSessionWrapper clientSessionWrapper;
  private readonly ILogger logger;
  private readonly IRecordingServiceMetricsUpdater recordingServiceMetricsUpdater;
  private readonly CancellationTokenSource cancellationTokenSource;
  private readonly string streamApiSessionKey;
  private readonly string dataSource;
  private TimeAndSizeWindowBatchProcessor<PacketContainerHandleResult> batchProcessor;
  private AutoStartBuffer<PacketContainerHandleResult> batchingBuffer;
  private bool sessionStopped;
  /// <summary>
  /// The semaphore is static, so it serialises Commit and ForceStop across all buffer instances,
  /// not just within one.
  /// </summary>
  private static readonly SemaphoreSlim Semaphore = new(1, 1);
}
