using System;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Serializer registered for file format 1.5; it keeps the section layout of BinaryImportExportSerializerV2
    /// and uses the item serializers of its version.
    /// </summary>
    internal class BinaryImportExportSerializerV3 : BinaryImportExportSerializerV2
    {
        public BinaryImportExportSerializerV3(Version version) : base(version)
        {
        }
    }
}
