namespace PRIDETIX.SqlRace.Domain.BinarySerializer
{
    /// <summary>
    /// The class header that precedes an object in an MFC archive, as returned by
    /// IBinaryReaderEx.ReadMetadata.
    /// </summary>
    internal class MfcMetadata
    {
    }
}
