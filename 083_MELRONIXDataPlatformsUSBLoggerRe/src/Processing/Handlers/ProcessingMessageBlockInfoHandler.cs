/*
 * Passes lists of message block infos to the validator service. Any exception is logged as an
 * error and not rethrown, so a failed validation does not stop the caller.
 */
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.Contracts.QuadDecoder.Entities;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Handlers;

internal sealed class ProcessingMessageBlockInfoHandler : IMessageBlockInfoHandler
{
    private readonly ILogger logger;
    private readonly IValidatorService validatorService;

    public ProcessingMessageBlockInfoHandler(ILogger logger, IValidatorService validatorService)
    {
        this.logger = logger;
        this.validatorService = validatorService;
    }

    public void Handle(IReadOnlyList<IMessageBlockInfo> messageBlockInfos)
    {
        try
        {
            validatorService.Validate(messageBlockInfos);
        }
        catch (Exception exception)
        {
            // The full exception text is logged, including the stack trace. The list that failed
            // is not retried.
            logger.Error(exception.ToString());
        }
    }
}
