using MELRONIX.DataPlatforms.Contracts.MessageValidator;

namespace MELRONIX.DataPlatforms.EngineeringConversion.Core.Factories
{
    /// <summary>
    /// Each call builds a new handler, with conversion state of its own.
    /// </summary>
    public class BatchValidatedMessageBlockInfoHandlerFactory
    {
        public IValidatedMessageBlockInfoHandler Create(BatchValidatedMessageBlockInfoHandlerFactoryOption option) =>
            new BatchValidatedMessageBlockInfoHandler(option);
    }
}
