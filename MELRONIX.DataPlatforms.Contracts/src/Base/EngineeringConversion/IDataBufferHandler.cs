using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Contracts.Base.EngineeringConversion
{
    /// <summary>
    /// Takes logged data buffers in the order they were read.
    /// </summary>
    public interface IDataBufferHandler
    {
        void Handle(IReadOnlyList<DataBuffer> dataBuffers);
    }
}
