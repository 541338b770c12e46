/*
 * Raises ConfigProcessed with a packet container once a configuration is processed.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Abstraction;

internal interface IConfigurationProcessor
{
    event EventHandler<IPacketContainer>? ConfigProcessed;
}
