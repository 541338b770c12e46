using Newtonsoft.Json;

namespace SELNEVO.RTA.Model
{
    /// <summary>
    /// Represents high-level information about the service.
    /// </summary>
    public class ServiceInfo
    {
        /// <summary>
        /// The service label.
        /// </summary>
        public string Label { get; set; }
               
        /// <summary>
        /// The service description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The server version.
        /// </summary>
        public string ServerVersion { get; set; }

        /// <summary>
        /// The maximum standard specification supported in this version.
        /// </summary>
        public int SpecVersion { get; set; }
    }
}
