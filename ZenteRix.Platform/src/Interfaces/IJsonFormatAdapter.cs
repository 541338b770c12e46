namespace ZenteRix.Platform.Interfaces
{
    /// <summary>
    /// Turns objects into the JSON text of a file format and back.
    /// </summary>
    public interface IJsonFormatAdapter
    {
        /// <summary>
        /// The value as JSON; with keepTypeNames the concrete types are written too, so that values held as interfaces
        /// read back.
        /// </summary>
        string Serialize<T>(T value, bool keepTypeNames);

        T Deserialize<T>(string json);
    }
}
