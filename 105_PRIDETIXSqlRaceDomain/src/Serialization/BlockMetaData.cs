namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Header of one block in a session export file: the block type, its version and the length
    /// of the block body that follows the header.
    /// </summary>
    internal class BlockMetaData
    {
        public BlockMetaData(BlockType blockType, ushort version, uint blockLength)
        {
            BlockType = blockType;
            Version = version;
            BlockLength = blockLength;
        }

        public BlockType BlockType { get; }

        public ushort Version { get; }

        public uint BlockLength { get; }
    }
}
