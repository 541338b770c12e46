/*
 * Base for serialized file blocks, holding the block's type and version.
 */
using System;
using PRIDETIX.SqlRace.Domain.Extensions;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal abstract class FileBlockBase
    {
        protected FileBlockBase(BlockType blockType, ushort version )
        {
            this.BlockType = blockType;
            this.Version = version;
        }

        private BlockType BlockType { get; set; }
        private ushort Version { get; set; }

        /// <summary>
        /// Writes an 8-byte header: the type and the version as 16-bit values, then the
        /// caller-given data size as a 32-bit value.
        /// </summary>
        protected void WriteMetaData(Stream stream, uint blockDataSizeInBytes)
        {
            stream.WriteUInt16((ushort) BlockType);
            stream.WriteUInt16(Version);
            stream.WriteUInt32(blockDataSizeInBytes);
        }
    }
}
