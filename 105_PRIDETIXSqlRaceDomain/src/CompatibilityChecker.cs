using System;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Answers what a database of a given schema version and engine supports, and where it keeps
    /// channel data.
    /// </summary>
    internal static class CompatibilityChecker
    {
        /// <summary>
        /// Schema 1.48: the first SQLite schema (the migrations' baseline) and the first SQL Server
        /// schema whose file stream type is chosen per database. Sessions from here on keep their
        /// events in the channel data streams.
        /// </summary>
        internal static readonly Version VersionSupportingEventsInCache = new Version("1.48");

        /// <summary>
        /// SQLite keeps channel data in blobs. SQL Server keeps it in its own file stream (Native)
        /// or in .ssnx files beside the database (Mat); before schema 1.48 every SQL Server
        /// database used the .ssnx files.
        /// </summary>
        internal static ChannelDataStorage ChannelDataStorageLocation(Version databaseVersion, DbEngine dbEngine, FileStreamType fileStreamType)
        {
            if (dbEngine == DbEngine.SqLite)
            {
                return ChannelDataStorage.Blob;
            }

            if (dbEngine != DbEngine.SQLServer)
            {
                throw new NotSupportedException($"A {dbEngine} connection has no channel data storage.");
            }

            if (databaseVersion < VersionSupportingEventsInCache)
            {
                return ChannelDataStorage.SsnxFile;
            }

            switch (fileStreamType)
            {
                case FileStreamType.Native:
                    return ChannelDataStorage.SqlServerFilestream;
                case FileStreamType.Mat:
                    return ChannelDataStorage.SsnxFile;
                default:
                    throw new NotSupportedException($"Unsupported filestream type: {fileStreamType}");
            }
        }

        /// <summary>
        /// Configuration sets are stored in a database: a transient connection, which has none,
        /// cannot hold them.
        /// </summary>
        internal static void ValidateSupportForUsingConfigSet(ConnectionContextBase context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (context.DataPersistence == DataPersistence.Transient)
            {
                throw new NotSupportedException("Configuration sets are not supported on a transient connection.");
            }
        }
    }
}
