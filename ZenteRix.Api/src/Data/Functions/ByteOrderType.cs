namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// The byte order of a parameter's raw values.
    /// </summary>
    public enum ByteOrderType
    {
        BigEndian,
        LittleEndian,
        NotApplicable
    }
}
