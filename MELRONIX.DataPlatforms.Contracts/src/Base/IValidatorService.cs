using System.Collections.Generic;
using MELRONIX.DataPlatforms.Contracts.QuadDecoder.Entities;

namespace MELRONIX.DataPlatforms.Contracts.Base
{
    /// <summary>
    /// Checks decoded message blocks and passes the valid ones on.
    /// </summary>
    public interface IValidatorService
    {
        void Validate(IReadOnlyList<IMessageBlockInfo> messageBlockInfos);
    }
}
