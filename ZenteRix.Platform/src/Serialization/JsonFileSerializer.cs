using System.IO;
using Newtonsoft.Json;
using ZenteRix.Platform.Interfaces;

namespace ZenteRix.Platform.Serialization
{
    /// <summary>
    /// <see cref="IFileSerializer"/> over Json.NET; files written with type names are read with them.
    /// </summary>
    public sealed class JsonFileSerializer : IFileSerializer
    {
        public void Serialize<T>(string filePath, T value, bool keepTypeNames)
        {
            var settings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                TypeNameHandling = keepTypeNames ? TypeNameHandling.Auto : TypeNameHandling.None
            };
            File.WriteAllText(filePath, JsonConvert.SerializeObject(value, typeof(T), settings));
        }

        public T Deserialize<T>(string filePath)
        {
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath), settings);
        }
    }
}
