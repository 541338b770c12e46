using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Contracts.QuadDecoder.Entities
{
    /// <summary>
    /// Takes the message blocks the quad decoder hands on, a batch at a time.
    /// </summary>
    public interface IMessageBlockInfoHandler
    {
        void Handle(IReadOnlyList<IMessageBlockInfo> messageBlockInfos);
    }
}
