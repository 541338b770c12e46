namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Utilities registered for file format 1.9; the section layouts are those of
    /// BinaryImportExportSerializerUtilities, with each item read by the serializer of the file's
    /// version.
    /// </summary>
    internal class BinaryImportExportSerializerUtilitiesV4 : BinaryImportExportSerializerUtilities
    {
    }
}
