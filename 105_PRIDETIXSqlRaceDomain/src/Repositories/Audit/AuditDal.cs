/*
 * Writes audit entries to SQL Server and reads them back through stored procedures, opening a new
 * DataHelper on the stored connection string for each call and disposing it before returning.
 * Write binds five input parameters and runs the insert procedure. The two GetEntries overloads
 * run a read procedure, for one session or for all, and map every row into an AuditEntry with the
 * same column mapping. ClearEntries runs the clear procedure with no parameters. The connection
 * string is the only state kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Audit
{
    internal class SqlServerAuditDal : IAuditDal
    {
        public SqlServerAuditDal(ConnectionContextBase connectionContext)
        {
            // The connection string is read once here, so a later change to the context's
            // ConnectionString does not reach this instance.
            ConnectionString = connectionContext.ConnectionString;
        }

        private string ConnectionString { get; set; }

        public void Write(AuditEntry auditEntry)
        {
            using (var dataHelper = new DataHelper(ConnectionString))
            {
                dataHelper.AddParameter("pSessionKey", ParameterDirection.Input,
                                        SqlDbType.UniqueIdentifier, auditEntry.SessionKey);
                // AuditType is sent as TinyInt and GetEntries casts the stored byte back to
                // AuditType, so the enum's values have to fit in 0 to 255 to round-trip.
                dataHelper.AddParameter("pAuditType", ParameterDirection.Input, SqlDbType.TinyInt, auditEntry.AuditType);
                dataHelper.AddParameter("pUserName", ParameterDirection.Input, SqlDbType.VarChar, auditEntry.UserName);
                dataHelper.AddParameter("pMachineName", ParameterDirection.Input, SqlDbType.VarChar,
                                        auditEntry.MachineName);
                dataHelper.AddParameter("pAuditDetails", ParameterDirection.Input, SqlDbType.VarChar,
                                        auditEntry.AuditDetails);
                dataHelper.ExecuteNonQuery("prc_AuditInsert");
            }
        }

        public IList<AuditEntry> GetEntries(SELNEVO.Core.SessionKey sessionKey)
        {
            var auditEntries = new List<AuditEntry>();
            using (var dataHelper = new DataHelper(ConnectionString))
            {
                dataHelper.AddParameter("pSessionKey", ParameterDirection.Input,
                                        SqlDbType.UniqueIdentifier, (Guid)sessionKey);
                using (var reader = dataHelper.ExecuteDataReader("prc_AuditBySessionGet"))
                {
                    // Ordinals are looked up once before the loop so each row is read by index;
                    // GetOrdinal throws if the procedure's result lacks one of these six column
                    // names, and it does so before any row is read.
                    int ordUserName = reader.GetOrdinal("UserName");
                    int ordMachineName = reader.GetOrdinal("MachineName");
                    int ordAuditType = reader.GetOrdinal("AuditType");
                    int ordDetails = reader.GetOrdinal("AuditDetails");
                    int ordSessionKey = reader.GetOrdinal("SessionKey");
                    int ordCreateDateTime = reader.GetOrdinal("CreateDateTime");
                    while (reader.Read())
                    {
                        // The session key column is read as a string and parsed by new Guid, so
                        // text that is not a valid Guid throws. AuditDate is not a constructor
                        // argument and is set through the initializer after construction.
                        auditEntries.Add(new AuditEntry(reader.GetStringValue(ordUserName),
                                                        reader.GetStringValue(ordMachineName),
                                                        new Guid(reader.GetStringValue(ordSessionKey)),
                                                        (AuditType) reader.GetByteValue(ordAuditType),
                                                        reader.GetStringValue(ordDetails))
                                                       {AuditDate = reader.GetDateValue(ordCreateDateTime)});
                    }
                }
            }
            // When the procedure returns no rows the result is an empty list, not null.
            return auditEntries;
        }

        public IList<AuditEntry> GetEntries()
        {
            var auditEntries = new List<AuditEntry>();
            using (var dataHelper = new DataHelper(ConnectionString))
            {
                // Same row mapping as the session overload but with no parameter bound, so any
                // change to the columns or the AuditEntry constructor has to be made in both
                // loops.
                using (var reader = dataHelper.ExecuteDataReader("prc_AuditGet"))
                {
                    int ordUserName = reader.GetOrdinal("UserName");
                    int ordMachineName = reader.GetOrdinal("MachineName");
                    int ordAuditType = reader.GetOrdinal("AuditType");
                    int ordDetails = reader.GetOrdinal("AuditDetails");
                    int ordSessionKey = reader.GetOrdinal("SessionKey");
                    int ordCreateDateTime = reader.GetOrdinal("CreateDateTime");
                    while (reader.Read())
                    {
                        auditEntries.Add(new AuditEntry(reader.GetStringValue(ordUserName),
                                                        reader.GetStringValue(ordMachineName),
                                                        new Guid(reader.GetStringValue(ordSessionKey)),
                                                        (AuditType) reader.GetByteValue(ordAuditType),
                                                        reader.GetStringValue(ordDetails))
                                                       {AuditDate = reader.GetDateValue(ordCreateDateTime)});
                    }
                }
            }
            return auditEntries;
        }

        public void ClearEntries()
        {
            using (var dataHelper = new DataHelper(ConnectionString))
            {
                dataHelper.ExecuteNonQuery("prc_AuditClear");
            }
        }
    }
}
