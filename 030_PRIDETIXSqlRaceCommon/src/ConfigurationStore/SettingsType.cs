namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    /// <summary>
    /// Represents the settings type that was selected
    /// </summary>
    public enum SettingsType : byte
    {
        /// <summary>
        /// These values are persisted as their byte numbers, so reordering or inserting members
        /// changes how stored settings are read.
        /// </summary>
        String,
        Bool,
        Byte,
        DateTime,
        Double,
        Int,
        Long
    }
}
