/*
 * Stores and reads this plugin's settings through the shared configuration service, all under the
 * "Plugins" category and a subcategory taken from the plugin description resource. The constructor
 * registers a default for each of the four settings before anything can read them. The getters
 * fall back to false, zero or an empty string when a lookup fails. The setters write straight
 * through. RegisterEditor attaches a settings editor view and view model to the same category and
 * subcategory.
 */
using System.IO;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.PCUDash.Interfaces;
using ZenteRix.Plugins.PCUDash.Properties;

namespace ZenteRix.Plugins.PCUDash.Services
{
    internal sealed class PcuDashConfigurationService : IPcuDashConfigurationService
    {
        private const string DefaultRawFilesLocation = "PCUDash";
        private const string Category = "Plugins";
        /// <summary>
        /// Read once from the resources when the type is first used, so every instance uses the
        /// same subcategory.
        /// </summary>
        private static readonly string SubCategory = Resources.PluginDescription;
        
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IConfigurationService configurationService;
        private readonly IConfigurationViewRegister configurationViewRegister;

        public PcuDashConfigurationService(IConfigurationService configurationService,
            IConfigurationViewRegister configurationViewRegister,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider)
        {
            this.configurationService = configurationService;
            this.configurationViewRegister = configurationViewRegister;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;

            // Defaults are registered as soon as the service is built, so the getters can rely on
            // them.
            RegisterDefaults();
        }

        public bool GetAutoMappingCANParameters()
        {
            // Gives true only when the lookup succeeds and the stored value is true; a missing
            // value gives false.
            return configurationService.TryGetBooleanValue(Category, SubCategory, nameof(Setting.AutoMappingCANParameters), out var autoMapping) && autoMapping;
        }

        public ushort GetCanBusIdentifier()
        {
            // The identifier is stored as text, so the default "7" parses to 7. A value that is
            // not a whole number from 0 to 65535 makes ushort.Parse throw, and a failed lookup
            // gives 0.
            return configurationService.TryGetStringValue(Category, SubCategory, nameof(Setting.CanBusIdentifier), out var canBusId) ? ushort.Parse(canBusId) : default;
        }

        public string GetLedStatusParameterName()
        {
            return configurationService.TryGetStringValue(Category, SubCategory, nameof(Setting.LedStatusParameterName), out var parameterName) ? parameterName : string.Empty;
        }
        
        public string GetRawFilesPath()
        {
            return configurationService.TryGetStringValue(Category, SubCategory, nameof(Setting.RawFilesLocation), out var path) ? path : string.Empty;
        }

        public void RegisterEditor<TView, TViewModel>()
            where TView : System.Windows.FrameworkElement
            where TViewModel : class
        {
            configurationViewRegister.Register<TView, TViewModel>(Category, SubCategory);
        }
        
        public void SetAutoMappingCANParameters(bool autoMapping)
        {
            configurationService.WriteValue(Category, SubCategory, nameof(Setting.AutoMappingCANParameters), autoMapping, true);
        }
        
        public void SetCanBusIdentifier(ushort canBusIdentifier)
        {
            // The ushort is widened to int before it is written.
            configurationService.WriteValue(Category, SubCategory, nameof(Setting.CanBusIdentifier), (int) canBusIdentifier, true);
        }
        
        public void SetLedStatusParameterName(string ledStatusParameterName)
        {
            configurationService.WriteValue(Category, SubCategory, nameof(Setting.LedStatusParameterName), ledStatusParameterName, true);
        }

        public void SetRawFilesPath(string rawFilesPath)
        {
            configurationService.WriteValue(Category, SubCategory, nameof(Setting.RawFilesLocation), rawFilesPath, true);
        }

        private string GetDefaultRawFilePath()
        {
            // Builds the path inside the environment's documents root, so a root of "...\Atlas"
            // gives "...\Atlas\PCUDash".
            return Path.Combine(atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder, DefaultRawFilesLocation);
        }

        private void RegisterDefaults()
        {
            // Defaults: auto mapping off, raw files in the PCUDash folder under the documents
            // root, "NLEDStatusAll" as the LED status parameter and "7" as the CAN bus identifier.
            configurationService.RegisterDefaultValue(Category, SubCategory, nameof(Setting.AutoMappingCANParameters), false,
                false);
            
            var rawFilePath = GetDefaultRawFilePath();
            configurationService.RegisterDefaultValue(Category, SubCategory, nameof(Setting.RawFilesLocation), rawFilePath,
                false);
            configurationService.RegisterDefaultValue(Category, SubCategory, nameof(Setting.LedStatusParameterName),
                "NLEDStatusAll", false);
            configurationService.RegisterDefaultValue(Category, SubCategory, nameof(Setting.CanBusIdentifier),
                "7", false);
        }
    }
}
