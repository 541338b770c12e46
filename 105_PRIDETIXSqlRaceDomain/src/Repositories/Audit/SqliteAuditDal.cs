using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.Audit
{
    /// <summary>
    /// Audit entries of a local file, in the Audit table.
    /// </summary>
    internal class SqliteAuditDal : DataAccessBase, IAuditDal
    {
        private const string SelectEntries = "SELECT [UserName], [MachineName], [AuditType], [AuditDetails], [SessionKey], [CreateDateTime] FROM [Audit]";

        public SqliteAuditDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        public void ClearEntries()
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.ExecuteNonQuery("DELETE FROM [Audit]");
            }
        }

        public IList<AuditEntry> GetEntries()
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                using (var reader = helper.ExecuteDataReader(SelectEntries + " ORDER BY [AuditId]"))
                {
                    return ReadEntries(reader);
                }
            }
        }

        public IList<AuditEntry> GetEntries(SessionKey sessionKey)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionKey", ParameterDirection.Input, DbType.Guid, (Guid)sessionKey);
                using (var reader = helper.ExecuteDataReader(SelectEntries + " WHERE [SessionKey] = @pSessionKey ORDER BY [AuditId]"))
                {
                    return ReadEntries(reader);
                }
            }
        }

        public void Write(AuditEntry auditEntry)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionKey", ParameterDirection.Input, DbType.Guid, (Guid)auditEntry.SessionKey);
                helper.AddParameter("pAuditType", ParameterDirection.Input, DbType.Int32, (int)auditEntry.AuditType);
                helper.AddParameter("pUserName", ParameterDirection.Input, DbType.String, auditEntry.UserName);
                helper.AddParameter("pMachineName", ParameterDirection.Input, DbType.String, auditEntry.MachineName);
                helper.AddParameter("pAuditDetails", ParameterDirection.Input, DbType.String, auditEntry.AuditDetails);
                helper.AddParameter("pCreateDateTime", ParameterDirection.Input, DbType.DateTime, DateTime.UtcNow);
                helper.ExecuteNonQuery(@"INSERT INTO [Audit] ([SessionKey], [AuditType], [UserName], [MachineName], [AuditDetails], [CreateDateTime])
                    VALUES (@pSessionKey, @pAuditType, @pUserName, @pMachineName, @pAuditDetails, @pCreateDateTime)");
            }
        }

        private static IList<AuditEntry> ReadEntries(DbDataReader reader)
        {
            var auditEntries = new List<AuditEntry>();
            while (reader.Read())
            {
                auditEntries.Add(new AuditEntry(reader.GetStringValue(0),
                                                reader.GetStringValue(1),
                                                SessionKey.Parse(reader[4].ToString()),
                                                (AuditType)reader.GetInt32(2),
                                                reader.GetStringValue(3))
                                 {AuditDate = reader.GetDateTime(5)});
            }

            return auditEntries;
        }
    }
}
