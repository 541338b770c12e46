using Newtonsoft.Json;
using ZenteRix.Platform.Interfaces;

namespace ZenteRix.Platform.Serialization
{
    /// <summary>
    /// <see cref="IJsonFormatAdapter"/> over Json.NET: indented JSON; text written with type names is read with them.
    /// </summary>
    public sealed class JsonFormatAdapter : IJsonFormatAdapter
    {
        public string Serialize<T>(T value, bool keepTypeNames)
        {
            var settings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                TypeNameHandling = keepTypeNames ? TypeNameHandling.Auto : TypeNameHandling.None
            };
            return JsonConvert.SerializeObject(value, typeof(T), settings);
        }

        public T Deserialize<T>(string json)
        {
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}
