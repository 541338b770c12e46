/*
 * Writes session configuration XML as UTF-8 behind block metadata that holds its byte length, and
 * parses such a buffer back into an XElement.
 */
namespace PRIDETIX.SqlRace.Domain.Serialization
{
    using System;
    using System.IO;
	using System.Text;
	using System.Xml.Linq;

    internal class SessionConfigurationFileBlock : FileBlockBase
    {
        public const UInt16 Version = 1;

        public SessionConfigurationFileBlock()
            : base(BlockType.SessionConfiguration, Version)
        {
        }

		public void Serialize(Stream stream, XElement sessionXml)
		{
			var blob = Encoding.UTF8.GetBytes(sessionXml.ToString());

			// The length is the UTF-8 byte count, which differs from the character count for
			// non-ASCII text.
			WriteMetaData(stream, (UInt32)blob.Length);
			stream.Write(blob, 0, blob.Length);
		}

		public static XElement ProcessBlock(byte[] buffer)
		{
			var blob = Encoding.UTF8.GetString(buffer);
			return XElement.Parse(blob);
		}
	}
}
