using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The layout of the scalar values of a set of channels: which channels, at which offset and
    /// with how many bytes each. The values are stored under its EntityId.
    /// </summary>
    [Serializable]
    public class ScalarDataDefinition : EntityBase
    {
        private uint? entityId;

        public ScalarDataDefinition(IList<ScalarDataCell> scalarDataCells)
        {
            if (scalarDataCells == null || scalarDataCells.Count == 0)
            {
                throw new ArgumentException("A scalar data definition needs at least one cell", nameof(scalarDataCells));
            }

            ScalarDataCells = scalarDataCells.ToList().AsReadOnly();
        }

        public IList<ScalarDataCell> ScalarDataCells { get; }

        /// <summary>
        /// Bytes of one set of values: up to the end of the cell that ends last.
        /// </summary>
        public int ScalarSizeInBytes => ScalarDataCells.Max(x => x.OffsetInRow + x.SizeInBytes);

        /// <summary>
        /// Identifies the definition's values in the session's data streams: the first channel id
        /// with the number of cells in the most significant byte, unless given.
        /// </summary>
        public uint EntityId
        {
            get => entityId ?? (ScalarDataCells[0].ChannelId | (uint)(ScalarDataCells.Count << 24));
            set => entityId = value;
        }

        public bool ContainsChannel(uint channelId)
        {
            return ScalarDataCells.Any(x => x.ChannelId == channelId);
        }

        public override string ToString()
        {
            return $"ScalarDataDefinition {EntityId}: {ScalarDataCells.Count} cells, {ScalarSizeInBytes} bytes";
        }
    }
}
