/*
 * Wraps another buffer and spills overflow to disk. While fewer than capacity items sit in the
 * wrapped buffer, Write passes items straight through. Once that count reaches capacity, Write
 * switches to disk mode and gathers items into batches, which are MessagePack-serialized into
 * numbered .batch files whose paths go into a bounded channel. A background task takes those paths
 * in order, waits until the wrapped buffer has room for a whole batch, replays the items into it
 * and deletes the file. The in-flight count rises on each write into the wrapped buffer and falls
 * as that buffer raises ItemReady, which is re-raised to this class's subscribers.
 */
using System.Threading.Channels;
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MessagePack;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Buffers;

internal class DiskBackedBufferDecorator<TItem> : IDiskBackedBufferDecorator<TItem>, IRunnableBuffer<TItem>
{
    private readonly CancellationTokenSource cancellationTokenSource = new();
    private readonly IBuffer<TItem> decoratedBuffer;
    private readonly ILogger logger;
    private readonly int capacity;
    /// <summary>
    /// Half of capacity rounded up, e.g. capacity 5 gives 3: a batch is flushed at this size, and
    /// the reader replays a file only when at most capacity minus this (here 2) items are in
    /// flight.
    /// </summary>
    private readonly int batchSize;
    private readonly string diskPath;
    private readonly Channel<string> fileQueue;
    private readonly Task fileReaderTask;

    private readonly List<TItem> batchBuffer;
    private readonly object batchLock = new();
    /// <summary>
    /// These defaults are replaced by the constructor arguments when those are non-null;
    /// maxDiskBatches bounds the path channel, and batchTimeMs sets how long a partial batch waits
    /// before it is flushed.
    /// </summary>
    private readonly int maxDiskBatches = 100;
    private readonly int batchTimeMs = 20;

    /// <summary>
    /// Items written into the wrapped buffer and not yet raised through ItemReady; read and changed
    /// only through Interlocked.
    /// </summary>
    private long currentSize = 0;
    /// <summary>
    /// Set by Write once capacity is reached, or at construction when old batch files exist, and
    /// cleared only when ProcessFiles ends; until then every Write takes the batch path.
    /// </summary>
    private volatile bool diskMode = false;
    /// <summary>
    /// Incremented before each file is named, giving 20-digit zero-padded names whose ordinal order
    /// matches their write order.
    /// </summary>
    private long fileSequence;
    private bool disposed;

    /// <summary>
    /// Cancels the pending timed flush of the open batch; null when no batch is open.
    /// </summary>
    private CancellationTokenSource? batchTimerCts;

    public DiskBackedBufferDecorator(
        IBuffer<TItem> decoratedBuffer,
        ILogger logger,
        int capacity,
        string? diskPath = null,
        int? maxDiskBatches = 100,
        int? batchTimeMs = 20,
        string? name = null)
    {
        this.decoratedBuffer = decoratedBuffer;
        this.logger = logger;
        this.capacity = capacity;
        this.batchSize = (int)Math.Ceiling(this.capacity / 2.0);

        string actualName = name ?? Guid.NewGuid().ToString();
        // Without a name, each instance gets a fresh GUID folder, so leftover batch files are
        // picked up only when a name or path is reused.
        this.diskPath = diskPath ?? Path.Combine(Path.GetTempPath(), "buffer-cache/" + actualName);

        if (maxDiskBatches.HasValue)
        {
            this.maxDiskBatches = maxDiskBatches.Value;
        }

        if (batchTimeMs.HasValue)
        {
            this.batchTimeMs = batchTimeMs.Value;
        }

        if (!Directory.Exists(this.diskPath))
        {
            Directory.CreateDirectory(this.diskPath);
        }

        fileQueue = Channel.CreateBounded<string>(this.maxDiskBatches);
        this.decoratedBuffer.ItemReady += OnItemReady;

        batchBuffer = new List<TItem>(batchSize);

        // Batch files left in the folder are queued in name order ahead of any new ones, and they
        // set disk mode so that new items are queued after them.
        var existingFiles = Directory.GetFiles(this.diskPath, "*.batch");
        Array.Sort(existingFiles, StringComparer.Ordinal);
        foreach (var f in existingFiles)
        {
            fileQueue.Writer.TryWrite(f);
            diskMode = true;
        }

        // The reader starts last, once the queue already holds any recovered files.
        fileReaderTask = Task.Run(() => ProcessFiles(cancellationTokenSource.Token), cancellationTokenSource.Token);
    }

    /// <summary>
    /// IsEmpty and Count report only the wrapped buffer, not items in the open batch or in files on
    /// disk.
    /// </summary>
    public bool IsEmpty => decoratedBuffer.IsEmpty;

    public event EventHandler<TItem>? ItemReady;

    public void Write(TItem item)
    {
        ObjectDisposedException.ThrowIf(disposed, this);

        // Example: with capacity 4 and four items in flight, a fifth item goes to the batch. The
        // first item of a batch starts its timer, and reaching batchSize flushes the batch at
        // once.
        if (diskMode || Interlocked.Read(ref currentSize) >= capacity)
        {
            diskMode = true;
            lock (batchLock)
            {
                if (batchBuffer.Count == 0)
                {
                    StartBatchTimer();
                }

                batchBuffer.Add(item);

                if (batchBuffer.Count >= batchSize)
                {
                    FlushBatchBuffer();
                }
            }
        }
        else
        {
            this.decoratedBuffer.Write(item);
            Interlocked.Increment(ref currentSize);
        }
    }

    public void Stop()
    {
        if (this.decoratedBuffer is IRunnableBuffer<TItem> runnableBuffer)
        {
            runnableBuffer.Stop();
        }
    }

    public void SetConsumer(IBufferConsumer<TItem> consumer)
    {
        decoratedBuffer.SetConsumer(consumer);
    }

    public long Count => decoratedBuffer.Count;

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Cancels the wrapped runnable buffer, then disposes this one, which deletes the disk folder.
    /// </summary>
    public void Cancel()
    {
        if (this.decoratedBuffer is IRunnableBuffer<TItem> runnableBuffer)
        {
            runnableBuffer.Cancel();
        }
        Dispose();
    }

    public void Run()
    {
        if (this.decoratedBuffer is IRunnableBuffer<TItem> runnableBuffer)
        {
            runnableBuffer.Run();
        }
    }

    /// <summary>
    /// Only the explicit disposing path does work, and only on the first call.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        if (disposed)
        {
            return;
        }
        disposed = true;

        // Stop the reader first so a writer waiting on a full queue can give up.
        cancellationTokenSource.Cancel();

        // Flush anything pending, then delete entire buffer folder
        lock (batchLock)
        {
            // Held under batchLock so that no Write or timer flush adds a file while the folder is
            // being deleted.
            FlushBatchBuffer();
            Directory.Delete(diskPath, recursive: true);
        }

        try
        {
            cancellationTokenSource.Cancel();
            // Waits for ProcessFiles to end; cancellation exceptions from it are expected and
            // ignored, and any other exception is logged.
            fileReaderTask.Wait();
        }
        catch (TaskCanceledException) { }
        catch (AggregateException ae) when (ae.InnerExceptions.All(e => e is TaskCanceledException)) { }
        catch (Exception ex)
        {
            logger.Error($"Error cancelling file reader task: {ex.Message}");
        }

        cancellationTokenSource.Dispose();
    }

    /// <summary>
    /// Re-raises each item from the wrapped buffer with this instance as sender, then lowers the
    /// in-flight count, which can release the wait in ProcessFiles.
    /// </summary>
    private void OnItemReady(object? sender, TItem item)
    {
        ItemReady?.Invoke(this, item);
        Interlocked.Decrement(ref currentSize);
    }

    /// <summary>
    /// Replaces any earlier timer with one that flushes the open batch after at least batchTimeMs
    /// one-millisecond delays. The check inside the lock stops a timer cancelled by a
    /// size-triggered flush from flushing the next batch.
    /// </summary>
    private void StartBatchTimer()
    {
        batchTimerCts?.Cancel();
        batchTimerCts?.Dispose();

        batchTimerCts = new CancellationTokenSource();
        var token = batchTimerCts.Token;

        _ = Task.Run(async () =>
        {
            try
            {
                for (var millisecondCounter = 0;
                     millisecondCounter < batchTimeMs && !token.IsCancellationRequested;
                     millisecondCounter++)
                {
                    await Task.Delay(1, token);
                }

                lock (batchLock)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    if (batchBuffer.Count > 0)
                    {
                        FlushBatchBuffer();
                    }
                }
            }
            catch (TaskCanceledException)
            {
                logger.Debug("Batch timer cancelled.");
            }
        }, token);
    }

    /// <summary>
    /// Runs with batchLock held: it copies the open batch out, writes it to disk, empties it and
    /// cancels its timer, so the next item starts a fresh timer.
    /// </summary>
    private void FlushBatchBuffer()
    {
        if (batchBuffer.Count == 0)
        {
            return;
        }

        WriteBatchToDiskBlocking(batchBuffer.ToArray());
        batchBuffer.Clear();

        batchTimerCts?.Cancel();
        batchTimerCts?.Dispose();
        batchTimerCts = null;
    }

    private void WriteBatchToDiskBlocking(TItem[] batch)
    {
        try
        {
            var seq = Interlocked.Increment(ref fileSequence);
            var filePath = Path.Combine(diskPath, $"{seq:D20}.batch");
            var data = MessagePackSerializer.Serialize(batch);
            File.WriteAllBytes(filePath, data);

            // Spins in 10 ms steps while the queue holds maxDiskBatches paths, holding batchLock
            // and so blocking Write, until the reader is cancelled.
            while (!fileQueue.Writer.TryWrite(filePath))
            {
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    break;
                }
                Thread.Sleep(10);
            }
        }
        catch (Exception ex)
        {
            logger.Error($"Error writing batch to disk: {ex.Message}");
        }
    }

    /// <summary>
    /// Replays files in queue order. Example: with capacity 4 and batchSize 2, a file waits while
    /// more than 2 items are in flight. A file whose read or decode fails is logged and left on
    /// disk.
    /// </summary>
    private async Task ProcessFiles(CancellationToken token)
    {
        await foreach (var filePath in fileQueue.Reader.ReadAllAsync(token))
        {
            try
            {
                while (Interlocked.Read(ref currentSize) > (capacity - batchSize) && !token.IsCancellationRequested)
                {
                    await Task.Delay(10, token);
                }
            }
            catch (TaskCanceledException)
            {
                break;
            }

            if (token.IsCancellationRequested)
            {
                break;
            }

            try
            {
                var bytes = await File.ReadAllBytesAsync(filePath, token);
                var batch = MessagePackSerializer.Deserialize<TItem[]>(bytes, cancellationToken: token);

                foreach (var item in batch)
                {
                    this.decoratedBuffer.Write(item);
                    Interlocked.Increment(ref currentSize);
                }

                File.Delete(filePath);
            }
            catch (Exception ex)
            {
                logger.Error($"Error processing disk file '{filePath}': {ex.Message}");
            }
        }

        // Reached when the loop breaks on cancellation, because nothing here completes the
        // channel's writer.
        diskMode = false;
    }
}
