using System;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Serializer registered for file format 1.9; it keeps the section layout of BinaryImportExportSerializerV3
    /// and uses the item serializers of its version.
    /// </summary>
    internal class BinaryImportExportSerializerV4 : BinaryImportExportSerializerV3
    {
        public BinaryImportExportSerializerV4(Version version) : base(version)
        {
        }
    }
}
