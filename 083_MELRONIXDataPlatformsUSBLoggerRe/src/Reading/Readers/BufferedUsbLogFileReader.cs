/*
 * Reads a binary USB logger file as a run of frames. Each frame has a big-endian version word, two
 * skipped bytes, a big-endian quad count, and then count × 142 bytes of quad data. ReadFile raises
 * SessionStarted, wraps each valid frame through DataBufferWrapper, and writes it to the
 * disk-backed buffer, pausing after each batch. Its finally block always raises SessionStopped and
 * writes a stop record. Stopping the service cancels that buffer.
 */
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Buffers;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Contracts;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Configs;
using System.Buffers.Binary;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Contracts;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Readers;

internal class BufferedUsbLogFileReader : Service, IUsbLogFileReader
{
    /// <summary>
    /// Bytes per quad, so a frame's payload is its quad count times 142; a count of 3 reads 426
    /// bytes.
    /// </summary>
    private const int QuadByteSize = 142;

    private readonly ILogger logger;
    private readonly UsbLoggerReaderConfig config;
    private readonly IDiskBackedBufferDecorator<IReadOnlyList<DataBuffer>> dataBufferBuffer;
    private readonly DataBufferWrapper dataBufferWrapper;
    private readonly WritingConfig writingConfig;
    private readonly IProgress<double>? progressUpdater;

    public BufferedUsbLogFileReader(
        ILogger logger,
        UsbLoggerReaderConfig config,
        ITimestampUtilities timestampUtilities,
        WritingConfig writingConfig,
        IDiskBackedBufferDecorator<IReadOnlyList<DataBuffer>> dataBufferBuffer,
        IProgress<double>? progressUpdater = null)
        : base("FileReaderService", logger)
    {
        this.logger = logger;
        this.config = config;
        dataBufferWrapper = new DataBufferWrapper(config, timestampUtilities);
        this.writingConfig = writingConfig;
        this.progressUpdater = progressUpdater;
        this.dataBufferBuffer = dataBufferBuffer;
    }

    public event EventHandler<SessionStartedEventArgs>? SessionStarted;

    public event EventHandler<SessionStoppedEventArgs>? SessionStopped;

    public void ReadFile(
        CancellationToken cancellationToken,
        string? filePath = null)
    {
        var fileToRead = filePath ?? config.FilePath;
        // Each call makes a new session key, so reading the same file twice gives two sessions.
        Guid sessionKey = Guid.NewGuid();
        var sessionKeyText = sessionKey.ToString();
        var fileName = Path.GetFileNameWithoutExtension(fileToRead);
        var identifier = writingConfig.SessionIdentifierText + "_" + fileName;
        var sessionDetails = writingConfig.SessionDetails;
        // Writes into the writing config's shared dictionary, so the entry stays there and the
        // next file read overwrites it.
        sessionDetails["USB Logger Bin File Name"] = fileName;

        // Raised before any packet is written, even if the file then fails to open.
        SessionStarted?.Invoke(
            this,
            new SessionStartedEventArgs(
                config.DataSource,
                sessionKeyText,
                identifier,
                "Session",
                sessionDetails));

        try
        {
            logger.Info($"Start Reading File: {fileToRead}");

            ReadBinaryFile(sessionKey, fileToRead, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            logger.Warning("Recording cancelled!");
        }
        catch (Exception ex)
        {
            // Any other failure is logged by its message only and swallowed, so the caller of
            // ReadFile does not see it.
            logger.Error("An error occurred reading Data: " + ex.Message);
        }
        finally
        {
            // Runs on success, cancellation or error, so every started session gets a stop event
            // followed by a stop buffer.
            SessionStopped?.Invoke(
                this,
                new SessionStoppedEventArgs(
                    config.DataSource,
                    sessionKeyText,
                    identifier,
                    "Session"));

            // The count of 1 only feeds the debug log line.
            ConvertAndSendQuadRecord((1, new StoppingSessionRecord(sessionKey)));
        }
    }

    protected override void Stopping()
    {
        base.Stopping();

        // Cancels the buffer after the base stop.
        dataBufferBuffer.Cancel();
    }

    private void ReadBinaryFile(
        Guid sessionKey,
        string filePath,
        CancellationToken cancellationToken)
    {
        using FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        // The reader pulls bytes straight from fs, so moving fs.Position below skips bytes for the
        // reader too.
        using var binaryReader = new BinaryReader(fs);

        // Incremented before use, so the first frame is 1. Invalid frames also use up a number, so
        // the ids of written records can have gaps.
        ulong sequenceNumber = 0;

        while (fs.Position < fs.Length && !cancellationToken.IsCancellationRequested)
        {
            // Progress is the fraction of the file consumed, so position 500 of 2000 reports 25.
            progressUpdater?.Report((double)fs.Position / fs.Length * 100.0);

            byte[] bytes = binaryReader.ReadBytes(sizeof(ushort));
            // Skips the two bytes between the version and size fields.
            fs.Position += sizeof(ushort);
            byte[] bytes2 = binaryReader.ReadBytes(sizeof(ushort));

            var dataVersion = BinaryPrimitives.ReadUInt16BigEndian(bytes);
            var dataSize = BinaryPrimitives.ReadUInt16BigEndian(bytes2);
            sequenceNumber++;

            // A rejected frame has consumed only its 6 header bytes, so the next loop pass reads
            // the following 6 bytes as a new header.
            if (dataVersion != 1)
            {
                logger.Error("Data version is invalid");
                continue;
            }

            if (dataSize == 0)
            {
                logger.Error("Data Size is invalid");
                continue;
            }

            // At end of file ReadBytes returns fewer bytes than asked, and the short record is
            // still sent.
            var dataBytes = binaryReader.ReadBytes(dataSize * QuadByteSize);
            var record = new QuadRecord(sessionKey, sequenceNumber, dataBytes);

            ConvertAndSendQuadRecord((dataSize, record));

            // With QuadBatchLength 10, the loop pauses after frames 10, 20 and so on. A rejected
            // frame skips this check, so its pause is lost. A cancel during the wait throws
            // OperationCanceledException, which ReadFile catches.
            if (sequenceNumber % (ulong)config.QuadBatchLength == 0)
            {
                Task.Delay(config.DelayBetweenQuadBatchesMs, cancellationToken).Wait(cancellationToken);
            }
        }
    }

    /// <summary>
    /// Wraps one record, writes it to the buffer as a one-element list, and optionally appends its
    /// payload to a dump file.
    /// </summary>
    private void ConvertAndSendQuadRecord((int quadRecordCountToSend, QuadRecord quadRecord) record)
    {
        DataBuffer buffer = dataBufferWrapper.Wrap(record);

        dataBufferBuffer.Write(new[] { buffer });

        // Create binary dump
        if (config.CreateBinDump)
        {
            // The file name is relative to the working directory and uses the session key. Append
            // mode gathers every payload of a session in one file, which is opened and closed for
            // each record.
            using var fileStream =
                new FileStream("QuadContent_P_" + buffer.SessionKey + ".bin", FileMode.Append, FileAccess.Write);
            // Buffers without a payload add nothing to the dump.
            if (buffer.Buffer != null)
            {
                fileStream.Write(buffer.Buffer, 0, buffer.Buffer.Length);
            }
        }

        logger.Debug($"count:{record.quadRecordCountToSend} record:{record.quadRecord.SequenceNumber}");
    }
}
