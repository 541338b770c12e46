/*
 * Setting-name keys stored in the system settings by both settings DALs.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Database
{
    internal class WellKnownSystemSettings
    {
        public const string SettingNameFileStreamType = "filestreamType";
        public const string SettingNameRoothPath = "rootPath";
    }
}
