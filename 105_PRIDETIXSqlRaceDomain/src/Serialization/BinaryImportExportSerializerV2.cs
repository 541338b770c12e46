using System;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Serializer registered for file format 1.4; it keeps the section layout of BinaryImportExportSerializerV1
    /// and uses the item serializers of its version.
    /// </summary>
    internal class BinaryImportExportSerializerV2 : BinaryImportExportSerializerV1
    {
        public BinaryImportExportSerializerV2(Version version) : base(version)
        {
        }
    }
}
