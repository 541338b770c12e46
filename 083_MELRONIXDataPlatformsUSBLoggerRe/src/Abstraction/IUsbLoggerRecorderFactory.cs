/*
 * Builds a recorder from reader, processing, RDA, essentials and writing configs; the bool
 * parameter controls whether SQL Race is initialized during creation.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Configs;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Configs;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;

public interface IUsbLoggerRecorderFactory
{
    IUsbLoggerRecorder Create(UsbLoggerReaderConfig readerConfig,
        ProcessingConfig processingConfig,
        RdaConfig rdaConfig,
        EssentialsConfig essentialsConfig,
        WritingConfig writingConfig,
        bool initializeSqlRace);
}
