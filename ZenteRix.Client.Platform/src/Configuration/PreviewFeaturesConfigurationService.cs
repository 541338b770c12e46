using ZenteRix.Api.Configuration;
using ZenteRix.Platform.Properties;

namespace ZenteRix.Client.Platform.Configuration
{
    /// <summary>
    /// <see cref="IPreviewFeaturesConfigurationService"/>: the preview features the user turned on in the program's
    /// configuration (General, PreviewFeatures); a feature not set there is off.
    /// </summary>
    public sealed class PreviewFeaturesConfigurationService : IPreviewFeaturesConfigurationService
    {
        private const string SubCategoryPreviewFeatures = "PreviewFeatures";
        private const string NewVideoDisplay = "NewVideoDisplay";
        private readonly IConfigurationService configurationService;

        public PreviewFeaturesConfigurationService(IConfigurationService configurationService)
        {
            this.configurationService = configurationService;
        }

        public bool IsNewVideoDisplayEnabled =>
            configurationService.TryGetBooleanValue(PlatformResources.ConfigurationGeneral, SubCategoryPreviewFeatures, NewVideoDisplay, out var enabled) && enabled;
    }
}
