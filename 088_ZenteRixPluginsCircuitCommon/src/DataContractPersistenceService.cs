/*
 * Reads and writes models as JSON through the file service, using Newtonsoft.Json with default
 * serializer settings. Failures are reported on the signal bus as error messages and returned as
 * false rather than thrown.
 */
namespace ZenteRix.Plugins.Circuit.Common
{
    using System;
    using ZenteRix.Api;
    using ZenteRix.Api.Core.Signals;
    using ZenteRix.Api.Extensions;
    using Newtonsoft.Json;

    public class DataContractPersistenceService : IDataContractPersistenceService
    {
        private readonly IFileService fileService;
        private readonly ISignalBus signalBus;

        public DataContractPersistenceService(
            ISignalBus signalBus,
            IFileService fileService)
        {
            this.signalBus = signalBus;
            this.fileService = fileService;
        }

        /// <summary>
        /// A missing file returns false with no message. A file that deserializes to null also
        /// returns false, with model left at its default; any exception while reading sends an
        /// error message and returns false.
        /// </summary>
        public bool TryLoad<T>(string path, out T model)
        {
            bool success = false;
            model = default(T);

            if (this.fileService.Exists(path))
            {
                try
                {
                    using (var textReader = this.fileService.OpenText(path))
                    {
                        using (var jsonReader = new JsonTextReader(textReader))
                        {
                            var serializer = new JsonSerializer();
                            model = serializer.Deserialize<T>(jsonReader);
                        }
                    }

                    success = model != null;
                }
                catch (Exception ex)
                {
                    this.signalBus.SendErrorMessage($"Error while loading: {path}, Error: {ex.Message}");
                }
            }

            return success;
        }

        /// <summary>
        /// Writes indented JSON. It returns true once the writers are disposed without error; any
        /// exception from creating the file, serializing or closing sends an error message and
        /// returns false.
        /// </summary>
        public bool TrySave<T>(string path, T objectToWrite)
        {
            bool success = false;

            try
            {
                using (var textWriter = this.fileService.CreateText(path))
                {
                    using (var jsonWriter = new JsonTextWriter(textWriter) { Formatting = Formatting.Indented })
                    {
                        var serializer = new JsonSerializer();
                        serializer.Serialize(jsonWriter, objectToWrite);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                this.signalBus.SendErrorMessage($"Error while saving into: {path}, Error: {ex.Message}");
            }

            return success;
        }
    }
}
