namespace PRIDETIX.SqlRace.Enumerators;

/// <summary>
/// Tells how multi-byte values are laid out when data is read or written.
/// </summary>
public enum ByteOrderType
{
    /// <summary>
    ///     The most significant byte is the first byte stored.
    /// </summary>
    BigEndian,

    /// <summary>
    ///     The least significant byte is the first byte stored.
    /// </summary>
    LittleEndian
}
