/*
 * A buffer consumer that passes each packet container to the injected handler and logs any
 * exception instead of rethrowing it, so a failing packet still lets Consume complete normally.
 */
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Consumers;

internal class FeederBufferConsumer(ILogger logger, IPacketContainerHandler packetContainerHandler) : IBufferConsumer<IPacketContainer>
{
    public async Task Consume(IPacketContainer item)
    { 
        try
        {
            packetContainerHandler.Handle(item);
        }
        catch (Exception exception)
        {
            logger.Error($"Unable to handle packet due to {exception}");
        }

        await Task.CompletedTask;
    }
}
