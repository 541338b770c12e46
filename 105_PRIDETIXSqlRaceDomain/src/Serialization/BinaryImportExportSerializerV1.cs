using System;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Serializer registered for file format 1.1; it keeps the section layout of BinaryImportExportSerializer
    /// and uses the item serializers of its version.
    /// </summary>
    internal class BinaryImportExportSerializerV1 : BinaryImportExportSerializer
    {
        public BinaryImportExportSerializerV1(Version version) : base(version)
        {
        }
    }
}
