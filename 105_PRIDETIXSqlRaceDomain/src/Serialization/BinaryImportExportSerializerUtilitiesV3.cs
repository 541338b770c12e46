namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Utilities registered for file format 1.5; the section layouts are those of
    /// BinaryImportExportSerializerUtilities, with each item read by the serializer of the file's
    /// version.
    /// </summary>
    internal class BinaryImportExportSerializerUtilitiesV3 : BinaryImportExportSerializerUtilities
    {
    }
}
