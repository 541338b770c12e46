namespace ZenteRix.Platform.Interfaces
{
    /// <summary>
    /// Writes objects to files and reads them back.
    /// </summary>
    public interface IFileSerializer
    {
        /// <summary>
        /// Writes the value as JSON; with keepTypeNames the concrete types are written too, so that values held as
        /// interfaces read back.
        /// </summary>
        void Serialize<T>(string filePath, T value, bool keepTypeNames);

        T Deserialize<T>(string filePath);

        /// <summary>
        /// Files with the extension are written and read through the adapter the factory gives.
        /// </summary>
        void Register(string fileExtension, System.Func<IJsonFormatAdapter> formatAdapterFactory);
    }
}
