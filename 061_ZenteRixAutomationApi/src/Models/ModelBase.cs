using System.Runtime.Serialization;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// Base class for models.
    /// </summary>
    [DataContract]
    public abstract class ModelBase : IExtensibleDataObject
    {
        /// <inheritdoc />
        public ExtensionDataObject? ExtensionData { get; set; }
    }
}
