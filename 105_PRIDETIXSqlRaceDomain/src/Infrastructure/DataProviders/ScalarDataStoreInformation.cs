using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

/// <summary>
/// The layout of one scalar data store: the cells of the channels it holds.
/// </summary>
internal class ScalarDataStoreInformation
{
    public ScalarDataStoreInformation(IEnumerable<ScalarDataCell> cells)
    {
        ScalarDataCells = cells.ToArray();
    }

    public ScalarDataCell[] ScalarDataCells { get; private set; }
}
