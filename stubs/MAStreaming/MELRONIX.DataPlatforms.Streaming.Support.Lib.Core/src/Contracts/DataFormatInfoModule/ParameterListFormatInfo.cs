// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.DataFormatInfoModule
{
    public class ParameterListFormatInfo
    {
        public ParameterListFormatInfo(ulong dataFormatId, IReadOnlyList<string> parameterList)
        {
            DataFormatId = dataFormatId;
            ParameterList = parameterList;
        }

        public ulong DataFormatId { get; }
        public IReadOnlyList<string> ParameterList { get; }
    }
}
