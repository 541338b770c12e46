/*
 * Stores decode DLL settings through the legacy configuration service under a single key path: one
 * debug flag plus one DLL path per stream, with each stream's value named by GetSettingName.
 * SetDefaultValues seeds the flag as false and streams 0 to 15 with DefaultDll. The getters read
 * back whatever GetValue yields, and the Save methods overwrite single values.
 */
using ZenteRix.Api.Configuration;
using ZenteRix.Plugins.Recorders.Interfaces;

namespace ZenteRix.Plugins.Recorders.Configuration
{
    internal sealed class DecodeDllPathsConfigurationService : IDecodeDllPathsConfigurationService
    {
        public const string DefaultDll = "CustomDLLs\\AtlasApiDecoder64.dll";
        private const string DecodeDllPathsRegistryKeyPath = "ATLAS\\9.0\\DecodeDllx64Settings";
        private const string DebugDecodeDllValueName = "DebugDecodeDLL";
        /// <summary>
        /// Only bounds SetDefaultValues, so streams 0 through 15 get defaults, while GetPath and
        /// SavePath accept any number.
        /// </summary>
        private const int NumberOfStreams = 16;

        private readonly ILegacyConfigurationService legacyConfigurationService;

        public DecodeDllPathsConfigurationService(ILegacyConfigurationService legacyConfigurationService) : base()
        {
            this.legacyConfigurationService = legacyConfigurationService;
        }

        public bool GetDebugDecodeDll()
        {
            // The bool returned by GetValue is ignored here, so the result is whatever it placed
            // in the out value.
            this.legacyConfigurationService.GetValue(DecodeDllPathsRegistryKeyPath, DebugDecodeDllValueName, out bool debugDecodeDllValue, true);
            return debugDecodeDllValue;
        }

        public bool GetPath(int streamNumber, out string streamCode, out string decodeDllPath)
        {
            // The name is set before the lookup so callers get it even when false is returned.
            streamCode = GetSettingName(streamNumber);

            if (this.legacyConfigurationService.GetValue(DecodeDllPathsRegistryKeyPath, streamCode, out string value, true))
            {
                decodeDllPath = value;
                return true;
            }
            decodeDllPath = null;
            return false;
        }

        public void SaveDebugDecodeDll(bool debugDecodeDll)
        {
            this.legacyConfigurationService.WriteValue(DecodeDllPathsRegistryKeyPath, DebugDecodeDllValueName, debugDecodeDll);
        }

        public void SavePath(int streamNumber, string decodeDllPath)
        {
            string streamCode = GetSettingName(streamNumber);
            this.legacyConfigurationService.WriteValue(DecodeDllPathsRegistryKeyPath, streamCode, decodeDllPath);
        }

        public void SetDefaultValues()
        {
            this.legacyConfigurationService.SetDefaultValue(DecodeDllPathsRegistryKeyPath, DebugDecodeDllValueName, false);
            
            for (var i = 0; i < NumberOfStreams; i++)
            {
                this.legacyConfigurationService.SetDefaultValue(DecodeDllPathsRegistryKeyPath, GetSettingName(i), DefaultDll);
            }
        }

        private static string GetSettingName(int streamCode)
        {
            // Pads to two digits: 3 gives "Stream 03", 12 gives "Stream 12", and 100 gives "Stream
            // 100".
            return $"Stream {streamCode:00}";
        }
    }
}
