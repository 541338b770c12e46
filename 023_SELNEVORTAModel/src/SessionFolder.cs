using Newtonsoft.Json;

namespace SELNEVO.RTA.Model
{
    /// <summary>
    /// Represents a top-level folder that contains sessions.
    /// </summary>
    public class SessionFolder
    {
        /// <summary>
        /// Used by the deserializer. Identity, Label and Description are all required, but
        /// HasChildren defaults to false when absent.
        /// </summary>
        public SessionFolder()
        {
        }

        /// <summary>
        /// HasChildren is not set by this constructor and stays false until assigned.
        /// </summary>
        public SessionFolder( string identity, string label, string description )
        {
            Identity = identity;
            Label = label;
            Description = description;
        }

        /// <summary>
        /// Gets or sets a unique identity for this folder.
        /// </summary>
        [JsonRequired]
        public string Identity { get; set; }

        /// <summary>
        /// Gets or sets the user display label.
        /// </summary>
        [JsonRequired]
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the user display description.
        /// </summary>
        [JsonRequired]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets whether this folder has children.
        /// </summary>
        public bool HasChildren { get; set; }
    }
}
