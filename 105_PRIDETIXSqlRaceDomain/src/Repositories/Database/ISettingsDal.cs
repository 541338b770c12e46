/*
 * Stores, reads and deletes a root path setting, and reports the filestream type as a string.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Database
{
    internal interface ISettingsDal
    {
        string GetRootPath();
        bool AddUpdateRootPath(string rootPath);
        bool DeleteRootPath();
        string GetFileStreamType();
    }
}
