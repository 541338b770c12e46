/*
 * Reads a JSON session configuration file into a SessionConfiguration. Returns null when the file
 * is missing or when reading or deserialising throws; only the latter case is logged, through the
 * injected logger.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration.File
{
    using ZenteRix.Api.Core.Diagnostics;
    using Newtonsoft.Json;
    using System;

    public sealed class ConfigurationParser
    {
        private readonly ILogger logger;

        public ConfigurationParser(ILogger logger)
        {
            this.logger = logger;
        }

        public SessionConfiguration LoadConfiguration(string fullPathToFile)
        {
            SessionConfiguration configurationData;
            if (System.IO.File.Exists(fullPathToFile))
            {
                try
                {
                    // Needed so entries of the IConversion-typed Conversions dictionary can be
                    // created, since Json.NET cannot instantiate an interface on its own.
                    var converters = new JsonConverter[] { new ConversionConverter() };
                    configurationData = JsonConvert.DeserializeObject<SessionConfiguration>(System.IO.File.ReadAllText(fullPathToFile), new JsonSerializerSettings { Converters = converters });
                }
                catch (Exception e)
                {
                    this.logger.Error("Error reading TCP listener recorder configuration file", e);
                    configurationData = null;
                }
            }
            else
            {
                return null;
            }
            return configurationData;
        }
    }
}
