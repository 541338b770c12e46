/*
 * Declares lookups that turn a data source and a numeric data format into a list of parameter
 * names or an event identifier.
 */
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions
{
    public interface IDataFormatInfoProvider
    {
        IReadOnlyList<string> GetParametersList(string dataSource, ulong dataFormat);
        string GetEventIdentifier(string dataSource, ulong dataFormat);
    }
}
