namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// The settings of the SQL Race library: its application settings and its RDA settings.
    /// </summary>
    public interface ISqlRaceConfigurationService
    {
        bool TryGetApplicationSetting<T>(string name, out T value);

        void CreateOrUpdateApplicationSetting<T>(string name, T value);

        bool TryGetRDASetting<T>(string name, out T value);

        void CreateOrUpdateRDASetting<T>(string name, T value);
    }
}
