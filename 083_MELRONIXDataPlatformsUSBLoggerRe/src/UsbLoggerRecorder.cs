/*
 * Top-level recorder service that owns a ServiceHost of child services and passes each lifecycle
 * step to it after the base step. It re-raises the config packet processor's CFG and PGV failure
 * events as its own, with itself as the sender. Handlers are attached in Starting and detached in
 * Stopping, so a stop-then-start cycle does not attach them twice.
 */
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;
using System;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder;

public class UsbLoggerRecorder : Service, IUsbLoggerRecorder
{
    private readonly ServiceHost usbLoggerRecorderService;
    private readonly IConfigPacketProcessor configPacketProcessor;

    public UsbLoggerRecorder(
        ServiceHost usbLoggerRecorderService,
        ISqlRaceRecorder sqlRaceRecorder,
        IUsbLogFileReader usbLogFileReader,
        ILogger logger,
        IConfigPacketProcessor configPacketProcessor,
        IProgressUpdater? progressUpdater = null)
        : base("USBLoggerRecorderService", logger)
    {
        this.usbLoggerRecorderService = usbLoggerRecorderService;
        SqlRaceRecorder = sqlRaceRecorder;
        UsbLogFileReader = usbLogFileReader;
        ProgressUpdater = progressUpdater;
        this.configPacketProcessor = configPacketProcessor;
    }

    /// <summary>
    /// Declared non-nullable, but may have no subscribers, which is why it is raised with ?.
    /// </summary>
    public event EventHandler<SessionCfgProcessingFailedEventArgs> CfgProcessingFailed;

    public event EventHandler<SessionPgvProcessingFailedEventArgs> PgvProcessingFailed;

    /// <summary>
    /// Lets a caller reach the SQL Race recorder and the file reader directly, for example to call
    /// ReadFile.
    /// </summary>
    public ISqlRaceRecorder SqlRaceRecorder { get; }

    public IUsbLogFileReader UsbLogFileReader { get; }

    public IProgressUpdater? ProgressUpdater { get; }

    protected override void Initiating()
    {
        base.Initiating();

        usbLoggerRecorderService.InitiateAll();
    }

    protected override void Starting()
    {
        // Attached before the children start, so failures from the earliest packets already reach
        // this recorder's subscribers.
        configPacketProcessor.ConfigProcessingFailed += SessionBasedEssentialsService_CfgProcessingFailed;
        configPacketProcessor.PgvProcessingFailed
            += ConfigPacketProcessorPgvProcessingFailed;

        base.Starting();

        usbLoggerRecorderService.StartAll();
    }

    protected override void Stopping()
    {
        configPacketProcessor.ConfigProcessingFailed -= SessionBasedEssentialsService_CfgProcessingFailed;
        configPacketProcessor.PgvProcessingFailed -= ConfigPacketProcessorPgvProcessingFailed;

        base.Stopping();

        // Children are stopped only after this service's own base stop has run.
        usbLoggerRecorderService.StopAll();
    }

    /// <summary>
    /// Replaces the original sender with this recorder before re-raising.
    /// </summary>
    private void ConfigPacketProcessorPgvProcessingFailed(
        object? sender,
        SessionPgvProcessingFailedEventArgs e)
        => PgvProcessingFailed?.Invoke(this, e);

    private void SessionBasedEssentialsService_CfgProcessingFailed(
        object? sender,
        SessionCfgProcessingFailedEventArgs e)
        => CfgProcessingFailed?.Invoke(this, e);
}
