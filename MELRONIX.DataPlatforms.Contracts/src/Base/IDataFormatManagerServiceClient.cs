using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Contracts.Base
{
    /// <summary>
    /// Gives one id per parameter list of a data source, and the list back for an id.
    /// </summary>
    public interface IDataFormatManagerServiceClient
    {
        ulong GetParameterDataFormatId(string dataSource, IReadOnlyList<string> parameters);

        IReadOnlyList<string> GetParametersList(string dataSource, ulong dataFormat);
    }
}
