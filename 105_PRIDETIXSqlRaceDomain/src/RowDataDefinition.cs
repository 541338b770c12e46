using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The layout of one kind of row: which channels a row holds, at which offset and with how
    /// many bytes each. Rows of the definition are stored under its EntityId.
    /// </summary>
    [Serializable]
    public class RowDataDefinition : EntityBase
    {
        private uint? entityId;

        public RowDataDefinition(IList<RowDataCell> rowDataCells)
        {
            if (rowDataCells == null || rowDataCells.Count == 0)
            {
                throw new ArgumentException("A row data definition needs at least one cell", nameof(rowDataCells));
            }

            RowDataCells = rowDataCells.ToList().AsReadOnly();
        }

        public IList<RowDataCell> RowDataCells { get; }

        /// <summary>
        /// Bytes in one row: up to the end of the cell that ends last.
        /// </summary>
        public int RowSizeInBytes => RowDataCells.Max(x => x.OffsetInRow + x.SizeInBytes);

        /// <summary>
        /// True when the row holds in-memory (function) channels; such definitions are not stored.
        /// </summary>
        public bool InMemory => RowDataCells.Any(x => x.InMemory);

        /// <summary>
        /// Identifies the definition's rows in the session's data streams; worked out from the
        /// cells unless given.
        /// </summary>
        public uint EntityId
        {
            get => entityId ?? CreateEntityId();
            set => entityId = value;
        }

        /// <summary>
        /// The first channel id with the number of cells in the most significant byte, so the same
        /// cells give the same id whenever the definition is read back.
        /// </summary>
        public uint CreateEntityId()
        {
            return RowDataCells[0].ChannelId | (uint)(RowDataCells.Count << 24);
        }

        public bool ContainsChannel(uint channelId)
        {
            return RowDataCells.Any(x => x.ChannelId == channelId);
        }

        public override string ToString()
        {
            return $"RowDataDefinition {EntityId}: {RowDataCells.Count} cells, {RowSizeInBytes} bytes";
        }
    }
}
