using System;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Serializer registered for file format 1.13; it writes and reads the version 5 layout with
    /// the item serializers of format 1.13.
    /// </summary>
    internal class BinaryParameterSpecificImportExportSerializer : BinaryImportExportSerializerV5
    {
        private static readonly Version SerializationVersion = new Version(1, 13);

        public BinaryParameterSpecificImportExportSerializer() : base(SerializationVersion)
        {
        }
    }
}
