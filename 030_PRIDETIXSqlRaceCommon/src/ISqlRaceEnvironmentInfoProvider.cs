/*
 * Read-only contract giving the folder paths used for configuration, default functions and
 * constants, the .NET assembly cache, logs and the root folders, plus the SQLite session-indexing
 * cache file path.
 */
namespace PRIDETIX.SqlRace.Common
{
	internal interface ISqlRaceEnvironmentInfoProvider
	{
		string ConfigFolder { get; }
		string DefaultFunctionsFolder { get; }
		string DefaultConstantsFolder { get; }
		string DotNetAssemblyCacheFolder { get; }
		string LogFolder { get; }
		string SqlRaceRootFolderPath { get; }
		string SQLRaceFolderPath { get; }
		string SqliteSessionIndexingCacheFilePath { get; }
	}
}
