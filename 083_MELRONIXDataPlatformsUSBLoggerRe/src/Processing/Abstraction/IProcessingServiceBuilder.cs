/*
 * Assembles a ProcessingService together with a USB log file reader from several inputs: a name
 * and logger; the processing, RDA, essentials, reader and writing configs; helpers for log
 * directories, timestamps and config paths; metric updaters for buffers, quad decoding, message
 * validation and engineering conversion; and a progress updater. The return type is a nullable
 * tuple, so the builder may return null instead of a pair, and callers must check for that before
 * using either part.
 */
using System.Diagnostics.CodeAnalysis;
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.EngineeringConversion.Core.Abstractions;
using MELRONIX.DataPlatforms.MessageValidator.Component.Abstraction;
using MELRONIX.DataPlatforms.QuadDecoder.Core.Abstractions.Utility;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Configs;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Configs;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

public interface IProcessingServiceBuilder
{
    (ProcessingService, IUsbLogFileReader)? Build(
        string name,
        ILogger logger,
        ProcessingConfig processingConfig,
        RdaConfig rdaConfig,
        EssentialsConfig essentialsConfig,
        UsbLoggerReaderConfig usbLoggerReaderConfig,
        WritingConfig writingConfig,
        ILoggingDirectoryProvider loggingDirectoryProvider,
        ITimestampUtilities timestampUtilities,
        IConfigUtilities configUtilities,
        IBufferMetricUpdaterFactory bufferMetricUpdaterFactory,
        IQuadDecoderMetricsUpdater quadDecoderMetricsUpdater,
        IMessageValidatorMetricUpdater messageValidatorMetricUpdater,
        IEngineeringConversionMetricUpdater engineeringConversionMetricUpdater,
        IProgressUpdater progressUpdater);
}
