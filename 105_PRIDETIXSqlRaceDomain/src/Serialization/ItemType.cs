namespace PRIDETIX.SqlRace.Domain.Serialization
{
    //! This represents the type of the binary item data.
    internal enum ItemType : byte
    {
        /// <summary>
        /// Stored as a byte tag in binary item data; values must stay stable.
        /// </summary>
        Bool = 0,
        ByteArray = 1,
        Long = 2,
        Double = 3,
        String = 4,
        DateTime = 5
    }
}
