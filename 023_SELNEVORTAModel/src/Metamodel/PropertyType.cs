/*
 * Names the kinds of value a property can hold.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace SELNEVO.RTA.Model.Metamodel {

    /// <summary>
    /// These values are written to JSON as camel-case strings, so DateTime appears as "dateTime"
    /// rather than its number, 4.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter), typeof(CamelCaseNamingStrategy))]
    public enum PropertyType {
        String,
        Number,
        Integer,
        Boolean,
        DateTime
    }
}
