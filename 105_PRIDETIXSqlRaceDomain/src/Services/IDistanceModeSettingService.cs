namespace PRIDETIX.SqlRace.Domain.Services
{
    /// <summary>
    /// Distance Mode Setting Service interface.
    /// </summary>
    public interface IDistanceModeSettingService
    {
        /// <summary>
        /// Tries to get the parameter identifier used for distance mode.
        /// </summary>
        /// <returns>The parameter identifier.</returns>
        string TryGetParameterIdentifier();

        /// <summary>
        /// Updates the distance mode mapping with a new parameter identifier.
        /// </summary>
        /// <param name="newParameterIdentifier">The new parameter identifier.</param>
        void UpdateDistanceModeMapping(string newParameterIdentifier);
    }
}
