/*
 * Abstract data contract for the descriptive fields that parameter models share: text fields for
 * the data source, type, bit masks, format, description, name and units, plus an instance ObjectId
 * and a frequency range. A newly constructed instance has empty strings and ObjectId.Empty in
 * place of null.
 */
using System.Runtime.Serialization;

namespace ZenteRix.Automation.Api.Models
{
    [DataContract]
    public abstract class ParameterBase : ModelBase
    {
        [DataMember]
        public string DataBitMask { get; set; } = string.Empty;

        [DataMember]
        public string DataSource { get; set; } = string.Empty;

        [DataMember]
        public string DataType { get; set; } = string.Empty;

        [DataMember]
        public string Description { get; set; } = string.Empty;

        [DataMember]
        public string ErrorBitMask { get; set; } = string.Empty;

        [DataMember]
        public string Format { get; set; } = string.Empty;

        [DataMember]
        public string Identifier { get; set; } = string.Empty;

        [DataMember]
        public ObjectId InstanceIdentifier { get; set; } = ObjectId.Empty;

        /// <summary>
        /// Neither frequency bound has an initializer, so both start at 0. They are set
        /// independently of each other.
        /// </summary>
        [DataMember]
        public double MaximumFrequency { get; set; }

        [DataMember]
        public double MinimumFrequency { get; set; }

        [DataMember]
        public string Name { get; set; } = string.Empty;

        [DataMember]
        public string Units { get; set; } = string.Empty;
    }
}
