using System;
using System.IO;

namespace PRIDETIX.SqlRace.Common
{
	/// <summary>
	/// Places every folder the library uses under one root in the user's local application data:
	/// &lt;LocalApplicationData&gt;\&lt;manufacturer&gt;\SQLRace. The folders are named here, not
	/// created.
	/// </summary>
	internal class SqlRaceEnvironmentInfoProvider : ISqlRaceEnvironmentInfoProvider
	{
		public static readonly SqlRaceEnvironmentInfoProvider Instance = new SqlRaceEnvironmentInfoProvider();

		private SqlRaceEnvironmentInfoProvider()
		{
			SqlRaceRootFolderPath = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
				Globals.PridetixManufacturerName,
				Globals.SqlRaceProgramName);
		}

		public string SqlRaceRootFolderPath { get; }

		public string SQLRaceFolderPath => SqlRaceRootFolderPath;

		public string ConfigFolder => Path.Combine(SqlRaceRootFolderPath, "Config");

		public string DefaultFunctionsFolder => Path.Combine(SqlRaceRootFolderPath, "Functions");

		public string DefaultConstantsFolder => Path.Combine(SqlRaceRootFolderPath, "Constants");

		public string DotNetAssemblyCacheFolder => Path.Combine(SqlRaceRootFolderPath, "DotNetAssemblyCache");

		public string LogFolder => Path.Combine(SqlRaceRootFolderPath, "Logs");

		public string SqliteSessionIndexingCacheFilePath => Path.Combine(SqlRaceRootFolderPath, "SessionIndexingCache.ssndb");
	}
}
