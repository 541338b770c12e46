namespace SELNEVO.RTA.Model.Config
{
    /// <summary>
    /// Format of a configuration fetched from the service.
    /// </summary>
    public enum ConfigFormat
    {
        /// <summary>
        /// No configuration came back (empty response).
        /// </summary>
        None,

        /// <summary>
        /// The service answered in a media type this client cannot mount.
        /// </summary>
        NotMounted,

        /// <summary>
        /// JSON configuration (<see cref="Net.MediaTypes.JsonConfig"/>).
        /// </summary>
        Of2,

        /// <summary>
        /// Fast config (<see cref="Net.MediaTypes.FastConfig"/>).
        /// </summary>
        FastConfig
    }
}
