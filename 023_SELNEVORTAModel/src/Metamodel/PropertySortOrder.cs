using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace SELNEVO.RTA.Model.Metamodel {

    /// <summary>
    /// When sorting by a property, the sort order: ascending or descending.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter), typeof(CamelCaseNamingStrategy))]
    public enum PropertySortOrder {
        /// <summary>
        /// Serialized as camel-case strings, so JSON carries "asc" and "desc"; renaming a member
        /// changes the wire value.
        /// </summary>
        Asc,
        Desc
    }
}
