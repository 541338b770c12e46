/*
 * Data streams whose bytes live in ".ssnx" files under a folder per session, while their records
 * are kept through "dbo.prc_MAT_" stored procedures. The database returns only a GUID. Each file
 * path is built as the session folder plus the GUID plus the extension, and rootPathFolderMapper
 * supplies that folder both when a file is created and when details are listed. Resources are made
 * by MatFileStreamResource from the path alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    internal class SqlServerMatFileStreamDal : SqlServerFileStreamDalBase
    {
        /// <summary>
        /// Appended to each stream GUID to form its file name.
        /// </summary>
        public const string FileStreamDataExtension = ".ssnx";
        /// <summary>
        /// Got from the ServiceLocator and disposed in Dispose. It finds and adds the per-session
        /// folders.
        /// </summary>
        private readonly IRootPathFolderMapperInternal rootPathFolderMapper;

        public SqlServerMatFileStreamDal(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
            rootPathFolderMapper = ServiceLocator.GetInstance<IRootPathFolderMapperInternal>();
        }

        /// <summary>
        /// Details for each record of the session are read in one procedure call. Each path is
        /// rebuilt from the session folder and the record's GUID.
        /// </summary>
        public override IList<FilestreamDetails> GetFileStreamDetails(int sessionId, SessionKey sessionKey)
        {
            List<FilestreamDetails> filestreamDetails = new List<FilestreamDetails>();
            string filePath = GetPathForSessionId(sessionKey);
            // An empty folder is only warned about. Path.Combine with an empty first part then
            // yields just "{guid}.ssnx".
            if (string.IsNullOrWhiteSpace(filePath))
            {
                Log.Warn($"filePath is empty in GetFileStreamDetails for session {sessionKey}");
            }
            using (var helper = new SqlServerDataHelper(this.ConnectionString))
            {
                helper.AddParameter("@pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                // The procedure name is written out here rather than built by
                // GetStoredProcedureName, but it has the same prefix.
                using (var dataReader = helper.ExecuteDataReader("dbo.prc_MAT_DataStreamDetailsGetV1"))
                {
                    int guidColOrdinal = dataReader.GetOrdinal("Guid");
                    int versionColOrdinal = dataReader.GetOrdinal("Version");
                    int dataTypeColOrdinal = dataReader.GetOrdinal("DataType");
                    // MAT records keep the data length in SlotDataLength, the column written by
                    // UpdateFileStreamDataLength.
                    int dataLengthColOrdinal = dataReader.GetOrdinal("SlotDataLength");
                    int dataIndexLengthColOrdinal = dataReader.GetOrdinal("DataIndexLength");
                    int deltasIndexLengthColOrdinal = dataReader.GetOrdinal("DeltasIndexLength");
                    int createDateTimeColOrdinal = dataReader.GetOrdinal("CreateDateTime");
                    while (dataReader.Read())
                    {
                        string versionString = DalHelpers.GetValueForField<string>(dataReader, versionColOrdinal);
                        // An empty or null version counts as 1.0. "2.1" gives 2.1.
                        var fsDatabaseVersion = string.IsNullOrEmpty(versionString) ? new Version("1.0") : new Version(versionString);
                        Guid guid = (Guid)dataReader[guidColOrdinal];
                        var filePathName = Path.Combine(filePath, $"{guid}{FileStreamDataExtension}");
                        var dataInfo = new FileStreamInfo(guid, filePathName, fsDatabaseVersion)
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
        /// The record is created first through the overridden CreateEmptyFilestreamWithIndex. The
        /// writer then opens a MAT resource for writing on the path built for the new file.
        /// </summary>
        public override IFilestreamWriter CreateSessionFilestreamWriter(int sessionId, string connectionString, FilestreamDataType dataType, Version versionToWrite, 
            ChannelDataStorage channelDataStorageLocation)
        {
            var fileStreamInfo = this.CreateEmptyFilestream(sessionId, dataType, versionToWrite, channelDataStorageLocation);
            return new FileStreamWriter(MatFileStreamResource.CreateMatFileStreamResource(fileStreamInfo.Path, AccessMode.Write), fileStreamInfo);
        }

        public override void Dispose()
        {
            // The null-conditional guards against a mapper the locator did not supply.
            rootPathFolderMapper?.Dispose();
        }

        public override IFileStreamResource GetFilestreamResource(FileStreamInfo filestreamInfo, string connectionContextConnectionString, bool encrypt, AccessMode read)
        {
            // The requested access mode and encryption flag are passed to the resource factory.
            return MatFileStreamResource.CreateMatFileStreamResource(filestreamInfo.Path, read, encrypt);
        }

        public override FileStreamType GetFileStreamType()
        {
            return FileStreamType.Mat;
        }

        /// <summary>
        /// Encryption and access mode are passed straight to the MAT factory together with the file
        /// path.
        /// </summary>
        protected override IFileStreamResource CreateFileStreamResource(FileStreamInfo info, AccessMode mode, bool isEncrypted)
        {
            return MatFileStreamResource.CreateMatFileStreamResource(info.Path, mode, isEncrypted);
        }

        /// <summary>
        /// Unlike the base version, no path output parameter is requested, because the database
        /// holds no file for this stream. The path is built after the insert.
        /// </summary>
        protected override FileStreamInfo CreateEmptyFilestreamWithIndex(int sessionId, FilestreamDataType dataType, byte[] indexData, string databaseVersion)
        {
            using (var helper = new SqlServerDataHelper(this.ConnectionContext.ConnectionString))
            {
                helper.CommandTimeout = 60;

                helper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                helper.AddParameter("pDataType", ParameterDirection.Input, SqlDbType.Int, dataType);
                helper.AddParameter("pVersion", ParameterDirection.Input, SqlDbType.NVarChar, databaseVersion);

                if (indexData != null)
                {
                    helper.AddParameter("pIndexData", ParameterDirection.Input, SqlDbType.VarBinary, indexData);
                }

                var fileStreamGuid = helper.AddParameter("pDataStreamGUID", ParameterDirection.Output, SqlDbType.UniqueIdentifier, 32);
                helper.ExecuteNonQuery(GetStoredProcedureName("DataStreamInsertV1"));

                // For a GUID g and a session folder F, the path is F\g.ssnx.
                var fileStreamPath = Path.Combine(GetSessionRootPath(sessionId), ((Guid)fileStreamGuid.Value).ToString() + FileStreamDataExtension);
                return new FileStreamInfo((Guid)fileStreamGuid.Value, fileStreamPath, new Version(databaseVersion));
            }
        }

        /// <summary>
        /// Makes every inherited procedure call use the MAT set, for example "DataStreamIndexGet"
        /// becomes "dbo.prc_MAT_DataStreamIndexGet".
        /// </summary>
        protected override string GetStoredProcedureName(string id)
        {
            return "dbo.prc_MAT_" + id;
        }

        /// <summary>
        /// The root comes from the context when it is a DatabaseConnectionContext. Otherwise the
        /// fixed default is used. An empty RootPath is warned about but still passed on.
        /// </summary>
        private string GetSessionRootPath(int sessionId)
        {
            var sessionKey = this.GetSession(sessionId);
            var serverConnectionContext = this.ConnectionContext as DatabaseConnectionContext;
            string rootPath = @"C:\SQLRace_Filestream";
            if (serverConnectionContext != null)
            {
                rootPath = serverConnectionContext.RootPath;
                if (string.IsNullOrWhiteSpace(rootPath))
                {
                    Log.Warn($"rootPath is empty in GetSessionRootPath for session {sessionKey} with connection {serverConnectionContext}");
                }
            }
            // The mapper returns the folder for this session's key under the chosen root.
            return rootPathFolderMapper.AddSessionFolder(sessionKey, rootPath);
        }

        private string GetPathForSessionId(SessionKey sessionKey)
        {
            // Finds the folder used for a session that already exists. GetFileStreamDetails relies
            // on it.
            return rootPathFolderMapper.Find(ConnectionContext, sessionKey);
        }
    }
}
