using System;
using System.Collections.Concurrent;
using System.IO;
using Newtonsoft.Json;
using ZenteRix.Api.Exceptions;
using ZenteRix.Platform.Interfaces;

namespace ZenteRix.Platform.Serialization
{
    /// <summary>
    /// <see cref="IFileSerializer"/>: a file is written and read through the format adapter registered for its extension,
    /// else as Json.NET JSON (files written with type names are read with them).
    /// </summary>
    public sealed class JsonFileSerializer : IFileSerializer
    {
        private readonly IJsonFormatAdapter defaultFormatAdapter = new JsonFormatAdapter();
        private readonly ConcurrentDictionary<string, Func<IJsonFormatAdapter>> formatAdapterFactories =
            new ConcurrentDictionary<string, Func<IJsonFormatAdapter>>(StringComparer.OrdinalIgnoreCase);

        public void Register(string fileExtension, Func<IJsonFormatAdapter> formatAdapterFactory)
        {
            formatAdapterFactories[NormaliseExtension(fileExtension)] = formatAdapterFactory;
        }

        public void Serialize<T>(string filePath, T value, bool keepTypeNames)
        {
            File.WriteAllText(filePath, GetFormatAdapter(filePath).Serialize(value, keepTypeNames));
        }

        /// <summary>
        /// The file's object; a file that cannot be read or is not of the format throws <see cref="AtlasWorkbookDeserialisationException"/>.
        /// </summary>
        public T Deserialize<T>(string filePath)
        {
            try
            {
                return GetFormatAdapter(filePath).Deserialize<T>(File.ReadAllText(filePath));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is JsonException)
            {
                throw new AtlasWorkbookDeserialisationException($"Cannot read {filePath}: {ex.Message}", ex);
            }
        }

        private IJsonFormatAdapter GetFormatAdapter(string filePath)
        {
            return formatAdapterFactories.TryGetValue(NormaliseExtension(Path.GetExtension(filePath)), out var factory)
                ? factory()
                : defaultFormatAdapter;
        }

        /// <summary>
        /// The extension with its leading dot ("json" and ".json" are one extension).
        /// </summary>
        private static string NormaliseExtension(string fileExtension)
        {
            return fileExtension.StartsWith(".", StringComparison.Ordinal) ? fileExtension : "." + fileExtension;
        }
    }
}
