using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Contracts.MessageValidator
{
    /// <summary>
    /// Takes validated message blocks, a batch at a time.
    /// </summary>
    public interface IValidatedMessageBlockInfoHandler
    {
        void Handle(IReadOnlyList<IValidatedMessageBlockInfo> validatedMessageBlockInfos);
    }
}
