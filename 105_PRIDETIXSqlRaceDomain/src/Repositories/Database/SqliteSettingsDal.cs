/*
 * Keeps the same named settings as the SQL Server version but in a [System] table of a SQLite
 * database, using plain SQL. Each operation checks sqlite_master for the table on one connection
 * and works on a second, returning false or an empty string when the table is missing. SQLite has
 * no file-stream type, so that reader always returns an empty string.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Database
{
    using System;
    using System.Data;

    using PRIDETIX.SqlRace.Domain.Extensions;
    using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

    internal class SqliteSettingsDal : DataAccessBase, ISettingsDal
    {
        /// <summary>
        /// Returns 'yes' only when a table named System exists; no row makes ExecuteScalar return
        /// null.
        /// </summary>
        private const string SystemSettingGetExists = "SELECT 'yes' FROM sqlite_master WHERE type='table' AND name='System';";

        internal SqliteSettingsDal(string connectionString)
            : base(connectionString)
        {
        }

        private bool AddUpdateSetting(string settingKey, string settingValue)
        {
            using (var idh = new SQLiteDataHelper(this.ConnectionString, 5, true))
            {
                var tableExists = idh.ExecuteScalar(SystemSettingGetExists);
                if (tableExists == null || !"yes".Equals(tableExists.ToString()))
                {
                    return false;
                }
            }

            using (var idh = new SQLiteDataHelper(this.ConnectionString, 5, false))
            {
                idh.AddParameter("pSettingGUID", ParameterDirection.Input, DbType.Guid, Guid.NewGuid());
                idh.AddParameter("pSettingName", ParameterDirection.Input, DbType.String, settingKey);
                idh.AddParameter("pSettingValue", ParameterDirection.Input, DbType.String, settingValue);

                // An upsert in two steps: the count decides between UPDATE and INSERT. COUNT(*)
                // comes back as a 64-bit integer, hence the cast to long. On update the existing
                // SettingGUID is kept and the new GUID parameter goes unused.
                var result = (long)idh.ExecuteScalar("SELECT COUNT(*) FROM [System] WHERE SettingName = @pSettingName");
                if (result > 0)
                {
                    idh.ExecuteNonQuery(@"UPDATE [System] SET
                                [SettingValue] = @pSettingValue
                                WHERE SettingName = @pSettingName");
                }
                else
                {
                    idh.ExecuteNonQuery("INSERT INTO [System] ([SettingGUID], [SettingName] ,[SettingValue]) VALUES (@pSettingGUID, @pSettingName, @pSettingValue)");
                }

                // True is returned once either statement runs, whether it updated a row or
                // inserted one.
                return true;
            }
        }

        private bool DeleteSetting(string settingKey)
        {
            using (var idh = new SQLiteDataHelper(this.ConnectionString, 5, true))
            {
                var tableExists = idh.ExecuteScalar(SystemSettingGetExists);
                if (tableExists == null || !"yes".Equals(tableExists.ToString()))
                {
                    return false;
                }
            }

            using (var idh = new SQLiteDataHelper(this.ConnectionString, 5, false))
            {
                idh.AddParameter("pSettingName", ParameterDirection.Input, DbType.String, settingKey);
                // Deleting a name that has no row still runs and returns true.
                idh.ExecuteNonQuery("DELETE FROM [System] WHERE SettingName = @pSettingName");

                return true;
            }
        }

        public string GetRootPath()
        {
            return this.TryGetSetting(WellKnownSystemSettings.SettingNameRoothPath, out string rootPath) ? rootPath : string.Empty;
        }

        public bool AddUpdateRootPath(string rootPath)
        {
            return this.AddUpdateSetting(WellKnownSystemSettings.SettingNameRoothPath, rootPath);
        }

        public bool DeleteRootPath()
        {
            return this.DeleteSetting(WellKnownSystemSettings.SettingNameRoothPath);
        }

        /// <summary>
        /// FileStreamType is not a valid setting for SQLite.
        /// The stub is to satisfy the ISettingDal interface as a valid setting for SQL Server.
        /// </summary>
        /// <returns>An empty string</returns>
        public string GetFileStreamType()
        {
            return string.Empty;
        }

        private bool TryGetSetting<T>(string settingKey, out T result)
        {
            result = default;

            using (var idh = new SQLiteDataHelper(this.ConnectionString, 5, false))
            {
                var tableExists = idh.ExecuteScalar(SystemSettingGetExists);
                if (tableExists == null || !"yes".Equals(tableExists.ToString()))
                {
                    return false;
                }
            }

            using (var idh = new SQLiteDataHelper(this.ConnectionString, 5, false))
            {
                idh.AddParameter("pSettingName", ParameterDirection.Input, DbType.String, settingKey);

                // A missing row makes ExecuteScalar return null and the method false; otherwise
                // the text is converted to T by TryParse, whose outcome is returned.
                var sqlResult = idh.ExecuteScalar("select [SettingValue] from [System] where [SettingName] = @pSettingName ");

                return sqlResult is null ? false : sqlResult.ToString().TryParse(out result);
            }
        }
    }
}
