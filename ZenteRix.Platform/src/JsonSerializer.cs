using Newtonsoft.Json;

namespace ZenteRix.Platform
{
    /// <summary>
    /// Turns settings state objects (public fields and properties) into JSON text for the configuration, and back.
    /// </summary>
    public sealed class JsonSerializer
    {
        public string Serialize<T>(T value)
        {
            return JsonConvert.SerializeObject(value, typeof(T), new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
        }

        /// <summary>
        /// The object of the JSON text; false (with the default) when the text is empty or is not JSON of the type.
        /// </summary>
        public bool TryDeserialize<T>(string json, out T value)
        {
            value = default;
            if (string.IsNullOrWhiteSpace(json))
            {
                return false;
            }

            try
            {
                value = JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
                return value != null;
            }
            catch (JsonException)
            {
                return false;
            }
        }
    }
}
