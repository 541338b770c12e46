using PRIDETIX.SqlRace.Domain.Services;
using ZenteRix.Api.Configuration;

namespace ZenteRix.Client.Platform.Configuration
{
    /// <summary>
    /// <see cref="IDistanceModeConfigurationService"/>: hands the distance parameter to SQL Race, which reads distance
    /// through it where a data request names no distance parameter.
    /// </summary>
    public sealed class DistanceModeConfigurationService : IDistanceModeConfigurationService
    {
        private readonly IDistanceModeSettingService distanceModeSettingService;

        public DistanceModeConfigurationService(IDistanceModeSettingService distanceModeSettingService)
        {
            this.distanceModeSettingService = distanceModeSettingService;
        }

        public void UpdateDistanceModeMapping(string parameterIdentifier)
        {
            distanceModeSettingService.UpdateDistanceModeMapping(parameterIdentifier);
        }
    }
}
