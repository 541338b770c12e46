/*
 * Data streams whose bytes SQL Server stores itself. The stored procedure returns a path when a
 * record is created, and the PathName column returns it when details are listed. The class keeps
 * the base "dbo.prc_" procedures and the base record creation, and opens each resource with
 * NativeFileStreamResource from a connection string and that path. Only the detail listing, the
 * resource factories and the slot length update differ from the base.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    internal class SqlServerNativeFileStreamDal : SqlServerFileStreamDalBase
    {
        public SqlServerNativeFileStreamDal(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }

        /// <summary>
        /// This overrides the base procedure call, so no slot length is ever stored. Native details
        /// take the length from the DataLength column.
        /// </summary>
        public override void UpdateFileStreamDataLength(Guid fileStreamGuid, long slotLength)
        {
            // NO-OP for native.
        }

        /// <summary>
        /// Details for each record of the session are read in one call. Paths are used exactly as
        /// the database returns them, and none are rebuilt locally.
        /// </summary>
        public override IList<FilestreamDetails> GetFileStreamDetails(int sessionId, SessionKey sessionKey)
        {
            List<FilestreamDetails> filestreamDetails = new List<FilestreamDetails>();
            using (var helper = new SqlServerDataHelper(this.ConnectionString))
            {
                helper.AddParameter("@pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                // The procedure name is written out here rather than built by
                // GetStoredProcedureName.
                using (var dataReader = helper.ExecuteDataReader("dbo.prc_DataStreamDetailsGetV1"))
                {
                    int guidColOrdinal = dataReader.GetOrdinal("Guid");
                    int pathNameColOrdinal = dataReader.GetOrdinal("PathName");
                    int versionColOrdinal = dataReader.GetOrdinal("Version");
                    int dataTypeColOrdinal = dataReader.GetOrdinal("DataType");
                    int dataLengthColOrdinal = dataReader.GetOrdinal("DataLength");
                    int dataIndexLengthColOrdinal = dataReader.GetOrdinal("DataIndexLength");
                    int deltasIndexLengthColOrdinal = dataReader.GetOrdinal("DeltasIndexLength");
                    int createDateTimeColOrdinal = dataReader.GetOrdinal("CreateDateTime");
                    while (dataReader.Read())
                    {
                        string versionString = DalHelpers.GetValueForField<string>(dataReader, versionColOrdinal);
                        // A missing version counts as 1.0, the same rule as in the MAT subclass.
                        var fsDatabaseVersion = string.IsNullOrEmpty(versionString) ? new Version("1.0") : new Version(versionString);
                        Guid guid = (Guid)dataReader[guidColOrdinal];
                        var pathName = DalHelpers.GetValueForField<string>(dataReader, pathNameColOrdinal);
                        var dataInfo = new FileStreamInfo(guid, pathName, fsDatabaseVersion)
                        {
                            CreateDateTime = DalHelpers.GetValueForField<DateTime>(dataReader, createDateTimeColOrdinal),
                        };

                        filestreamDetails.Add(new FilestreamDetails(dataInfo, 
                            DalHelpers.GetValueForField<FilestreamDataType>(dataReader, dataTypeColOrdinal),
                            DalHelpers.GetValueForField<long>(dataReader, dataLengthColOrdinal),
                            DalHelpers.GetValueForField<long>(dataReader, dataIndexLengthColOrdinal),
                            DalHelpers.GetValueForField<long>(dataReader, deltasIndexLengthColOrdinal)));
                    }
                }
            }

            return filestreamDetails;
        }

        /// <summary>
        /// The record and its path come from the base CreateEmptyFilestreamWithIndex. The writer's
        /// resource is opened with the connectionString argument, not with this instance's string.
        /// </summary>
        public override IFilestreamWriter CreateSessionFilestreamWriter(int sessionId, string connectionString, FilestreamDataType dataType, Version versionToWrite,
            ChannelDataStorage channelDataStorageLocation)
        {
            var fileStreamInfo = this.CreateEmptyFilestream(sessionId, dataType, versionToWrite, channelDataStorageLocation);
            return new FileStreamWriter(NativeFileStreamResource.CreateNativeFileStreamResource(connectionString, fileStreamInfo.Path, AccessMode.Write), fileStreamInfo);
        }

        public override IFileStreamResource GetFilestreamResource(FileStreamInfo filestreamInfo, 
            string connectionContextConnectionString, bool encryptData, AccessMode read)
        {
            // Uses this instance's ConnectionString and ignores the connection string passed in;
            // the requested access mode and encryption flag are passed on.
            return NativeFileStreamResource.CreateNativeFileStreamResource(ConnectionString, filestreamInfo.Path, read, encryptData);
        }

        public override FileStreamType GetFileStreamType()
        {
           return FileStreamType.Native;
        }

        /// <summary>
        /// Every base read and write opens the resource with this instance's connection string and
        /// the stored path.
        /// </summary>
        protected override IFileStreamResource CreateFileStreamResource(FileStreamInfo info, AccessMode mode, bool isEncrypted)
        {
            return NativeFileStreamResource.CreateNativeFileStreamResource(ConnectionString, info.Path, mode, isEncrypted);
        }
    }
}
