/*
 * The single-worker form of the validated message block handler. It builds one batch handler from
 * BatchValidatedMessageBlockInfoHandlerFactory at construction and passes every list straight to
 * it on the caller's thread, with no buffering or load balancing. Session start and end markers
 * are therefore not split out here; they reach the batch handler inside the list just as they
 * arrived.
 */
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.Contracts.MessageValidator;
using MELRONIX.DataPlatforms.Contracts.Specification;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.EngineeringConversion.Core.Abstractions;
using MELRONIX.DataPlatforms.EngineeringConversion.Core.Factories;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Utilities;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Handlers;

internal class ProcessingSingleValidatedMessageBlockInfoHandler : IValidatedMessageBlockInfoHandler
{
    private readonly IValidatedMessageBlockInfoHandler batchValidatedBlockHandler;

    public ProcessingSingleValidatedMessageBlockInfoHandler(
        ILogger logger,
        ISessionBasedEssentialsService sessionBasedEssentialsService,
        IHandler<IReadOnlyList<IPacketDto>> packetDtoHandler,
        IDataFormatManagerServiceClient dataFormatManagerService,
        IEngineeringConversionMetricUpdater engineeringConversionMetricUpdater = null)
    {
        // The handler is built from the same option values that each worker in the concurrent
        // variant uses, with its own TimestampUtilities instance.
        batchValidatedBlockHandler = new BatchValidatedMessageBlockInfoHandlerFactory()
            .Create(new BatchValidatedMessageBlockInfoHandlerFactoryOption(logger, dataFormatManagerService, sessionBasedEssentialsService, new TimestampUtilities(), engineeringConversionMetricUpdater, packetDtoHandler));
    }

    public void Handle(IReadOnlyList<IValidatedMessageBlockInfo> validatedMessageBlockInfos)
        => batchValidatedBlockHandler.Handle(validatedMessageBlockInfos);
}
