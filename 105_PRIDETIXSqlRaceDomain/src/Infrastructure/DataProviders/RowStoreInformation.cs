/*
 * Keeps an array of row cells and works out a byte size from how many there are.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

internal class RowStoreInformation
{
    public RowStoreInformation(IEnumerable<RowDataCell> cells)
    {
        this.RowDataCells = cells.ToArray();
    }
    public RowDataCell[] RowDataCells { get; private set; }

    /// <summary>
    /// Two cells give 4 + 2 * 12 = 28 bytes; no cells give 4.
    /// </summary>
    public uint GetSizeInBytes()
    {
        // 4 bytes for ID, 3 uints per cell
        return 4 + ((uint)this.RowDataCells.Count() * (sizeof(uint) * 3));
    }
}
