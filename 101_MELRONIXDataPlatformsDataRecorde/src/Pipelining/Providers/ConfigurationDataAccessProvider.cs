using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;

/// <summary>
/// Provides a reusable instance of <see cref="ConfigurationDataAccess"/> for a given connection string, to avoid
/// creating a new instance for every config file that is processed, which would be expensive and is not necessary since the
/// connection string does not change during a session.
/// <para/>
/// Note that the <see cref="ConfigurationDataAccess"/> instance is cached based on the connection string, so if the connection
/// string changes (which might happen if the user decides to move to another project)
/// we will create a new instance for the new connection string and cache it as well.
/// </summary>
internal class ConfigurationDataAccessProvider(ILogger logger) : IConfigurationDataAccessProvider
{
    private RationalConversion? defaultConversion;
    private readonly Dictionary<string, ConfigurationDataAccess> configurationDataAccessCache = new();
    
    /// <summary>
    /// The cache is a plain Dictionary guarded by a lock on itself, so calls may come from several
    /// threads at a time.
    /// </summary>
    public IConfigurationDataAccess GetConfigurationDataAccess(string connectionString)
    {
        lock (configurationDataAccessCache)
        {
            // One default 1:1 conversion is made lazily and shared by every cached data access.
            defaultConversion ??= RationalConversion.CreateSimple1To1Conversion("DefaultConversion", "", "%5.2f");
            if (configurationDataAccessCache.TryGetValue(connectionString, out var configurationDataAccess))
            {
                return configurationDataAccess;
            }

            configurationDataAccess = new ConfigurationDataAccess(new ConfigurationSetManagerWrapper(new ConfigurationSetManager(),connectionString), defaultConversion, logger);
            configurationDataAccessCache.Add(connectionString, configurationDataAccess);
            return configurationDataAccess;
        }
    }
}
