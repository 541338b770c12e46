using PRIDETIX.SqlRace.Domain.Infrastructure.Mappers;

namespace PRIDETIX.SqlRace.Domain.Services
{
    /// <summary>
    /// Distance Mode Setting Service: the parameter that SQL Race reads distance from when a request names none.
    /// </summary>
    public sealed class DistanceModeSettingService : IDistanceModeSettingService
    {
        /// <inheritdoc />
        public string TryGetParameterIdentifier()
        {
            var identifier = MapperBuilder.Instance.DefaultDistanceParameter;
            return string.IsNullOrEmpty(identifier) ? null : identifier;
        }

        /// <inheritdoc />
        public void UpdateDistanceModeMapping(string newParameterIdentifier)
        {
            MapperBuilder.Instance.DefaultDistanceParameter = newParameterIdentifier;
        }
    }
}
