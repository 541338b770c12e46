/*
 * Reads, writes and deletes named system settings in a SQL Server database through stored
 * procedures. Every operation first asks sys.objects whether its procedure exists, on one
 * connection, and only then calls it on a second; when the procedure is absent the write and
 * delete report false and the readers return an empty string. The public members fix the setting
 * name to the root path or file-stream type key.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Database
{
    using System;
    using System.Data;

    using PRIDETIX.SqlRace.Domain.Extensions;
    using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

    internal class SqlServerSettingsDal : DataAccessBase, ISettingsDal
    {
        /// <summary>
        /// Each query returns the single value 'yes' when the named procedure exists and no row
        /// otherwise, which ExecuteScalar reports as null.
        /// </summary>
        private const string SystemSettingGetExists = "SELECT 'yes' FROM sys.objects WHERE type_desc = 'SQL_STORED_PROCEDURE' AND name = 'prc_SystemSettingGet'";
        private const string SystemSettingAddUpdateExists = "SELECT 'yes' FROM sys.objects WHERE type_desc = 'SQL_STORED_PROCEDURE' AND name = 'prc_SystemSettingAddUpdate'";
        private const string SystemSettingDeleteExists = "SELECT 'yes' FROM sys.objects WHERE type_desc = 'SQL_STORED_PROCEDURE' AND name = 'prc_SystemSettingDelete'";

        internal SqlServerSettingsDal(string connectionString)
            : base(connectionString)
        {
        }

        public bool AddUpdateRootPath(string rootPath)
        {
            return this.AddUpdateSetting(WellKnownSystemSettings.SettingNameRoothPath, rootPath);
        }

        public bool DeleteRootPath()
        {
            return this.DeleteSetting(WellKnownSystemSettings.SettingNameRoothPath);
        }

        public string GetFileStreamType()
        {
            // An absent setting or procedure yields an empty string rather than null.
            return this.TryGetSetting(WellKnownSystemSettings.SettingNameFileStreamType, out string fsType) ? fsType : string.Empty;
        }

        public string GetRootPath()
        {
            return this.TryGetSetting(WellKnownSystemSettings.SettingNameRoothPath, out string rootPath) ? rootPath : string.Empty;
        }

        private bool AddUpdateSetting(string settingKey, string settingValue)
        {
            using (var idh = new SqlServerDataHelper(this.ConnectionString, 5))
            {
                var procExists = idh.ExecuteScalar(SystemSettingAddUpdateExists, CommandType.Text);
                if (procExists == null || !"yes".Equals(procExists.ToString()))
                {
                    return false;
                }
            }

            using (var idh = new SqlServerDataHelper(this.ConnectionString, 5))
            {
                // A new GUID is generated on every call, for updates as well as adds, and name and
                // value are declared as 150-character NVarChar parameters.
                idh.AddParameter("pSettingGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, Guid.NewGuid());
                idh.AddParameter("pSettingName", ParameterDirection.Input, SqlDbType.NVarChar, 150, settingKey);
                idh.AddParameter("pSettingValue", ParameterDirection.Input, SqlDbType.NVarChar, 150, settingValue);

                idh.ExecuteNonQuery("prc_SystemSettingAddUpdate");

                return true;
            }
        }

        private bool DeleteSetting(string settingKey)
        {
            using (var idh = new SqlServerDataHelper(this.ConnectionString, 5))
            {
                // This checks for prc_SystemSettingDelete, so the delete is attempted only when
                // the delete procedure exists.
                var procExists = idh.ExecuteScalar(SystemSettingDeleteExists, CommandType.Text);
                if (procExists == null || !"yes".Equals(procExists.ToString()))
                {
                    return false;
                }
            }

            using (var idh = new SqlServerDataHelper(this.ConnectionString, 5))
            {
                idh.AddParameter("pSettingName", ParameterDirection.Input, DbType.String, settingKey);
                idh.ExecuteNonQuery("prc_SystemSettingDelete");

                return true;
            }
        }

        /// <summary>
        /// Fetches a setting value and converts it to T; the method returns false when the
        /// procedure is missing, when the output comes back as DBNull, or when TryParse fails on
        /// the returned text.
        /// </summary>
        private bool TryGetSetting<T>(string settingKey, out T result)
        {
            result = default;

            using (var idh = new SqlServerDataHelper(this.ConnectionString, 5))
            {
                var procExists = idh.ExecuteScalar(SystemSettingGetExists, CommandType.Text);
                if (procExists == null || !"yes".Equals(procExists.ToString()))
                {
                    return false;
                }
            }

            using (var idh = new SqlServerDataHelper(this.ConnectionString, 5))
            {
                idh.AddParameter("pSettingName", ParameterDirection.Input, SqlDbType.NVarChar, settingKey);
                // An output NVarChar parameter needs its size set, here 150, to receive the
                // procedure's value.
                var setting = idh.AddParameter("pSettingValue", ParameterDirection.Output, SqlDbType.NVarChar, 150, null);

                idh.ExecuteNonQuery("prc_SystemSettingGet");

                return setting.Value is DBNull ? false : setting.Value.ToString().TryParse(out result);
            }
        }
    }
}
