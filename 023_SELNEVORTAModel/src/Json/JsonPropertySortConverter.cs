/*
 * Serializes a PropertySort as a single JSON string from its ToString form and reads it back
 * through PropertySort.Parse.
 */
namespace SELNEVO.RTA.Model.Json
{
    using Index;
    using Newtonsoft.Json;

    /// <summary>
    /// A <see cref="JsonConverter"/> for <see cref="PropertySort"/>.
    /// </summary>
    public class JsonPropertySortConverter : JsonConverter<PropertySort>
    {
        /// <inheritdoc />
        public override void WriteJson(JsonWriter writer, PropertySort value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
        
        /// <inheritdoc />
        public override PropertySort ReadJson(JsonReader reader, System.Type objectType, PropertySort existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            string text = reader.Value as string;
            // Any token whose value is not a string, such as JSON null or a number, yields null
            // instead of an error.
            if (text == null)
            {
                return null;
            }
            
            return PropertySort.Parse(text);
        }
    }
}
