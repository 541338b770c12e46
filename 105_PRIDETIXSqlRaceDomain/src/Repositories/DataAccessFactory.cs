/*
 * Hands out data-access objects (DALs) for two database engines, SQL Server and SQLite. A few DALs
 * are built directly: the engine is read from the connection string and the matching
 * implementation is returned. All other DALs come from a shared VersionSpecificDalFactory held in
 * a static field. createVersionSpecificDalFactory fills that factory with one creation lambda per
 * interface, schema version and engine. Initialize must run before any GetInstance overload,
 * because those overloads forward straight to the field. From 1.48, the SQL Server filestream DAL
 * picks its concrete class when it is created, by asking a settings DAL for the configured
 * filestream type.
 */
using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories.Audit;
using PRIDETIX.SqlRace.Domain.Repositories.BinaryData;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Repositories.Configuration;
using PRIDETIX.SqlRace.Domain.Repositories.Constants;
using PRIDETIX.SqlRace.Domain.Repositories.Database;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Items;
using PRIDETIX.SqlRace.Domain.Repositories.Laps;
using PRIDETIX.SqlRace.Domain.Repositories.Maps;
using PRIDETIX.SqlRace.Domain.Repositories.Markers;
using PRIDETIX.SqlRace.Domain.Repositories.RDA;
using PRIDETIX.SqlRace.Domain.Repositories.ScalarData;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using PRIDETIX.SqlRace.Domain.Repositories.SlowRowData;
using PRIDETIX.SqlRace.Domain.Repositories.Statistics;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories
{
    /// <summary>
    /// class with sole purpose of abstracting away the creation Dals
    /// </summary>
    internal static class DataAccessFactory
    {
        /// <summary>
        /// Schema versions that, paired with an engine, form the key of each registration below;
        /// every interface is registered at 1.0 for both engines. System.Version compares
        /// components as integers, so 1.49 has minor part 49 and sorts after 1.9 (minor 9), not
        /// between 1.4 and 1.5.
        /// </summary>
        private static readonly Version V1 = new("1.0");
        private static readonly Version V1_44 = new("1.44");
        private static readonly Version V1_46 = new("1.46");
        private static readonly Version V1_47 = new Version("1.47");
        private static readonly Version V1_48 = new Version("1.48");
        private static readonly Version V1_49 = new Version("1.49");
        private static readonly Version V1_50 = new Version("1.50");
        private static readonly Version V1_51 = new Version("1.51");
        private static readonly Version V1_52 = new Version("1.52");
        private static readonly Version V1_53 = new Version("1.53");
        private static readonly Version V1_54 = new Version("1.54");
        private static readonly Version V1_55 = new Version("1.55");
        private static readonly Version V1_56 = new Version("1.56");
        private static readonly Version V1_57 = new Version("1.57");
        /// <summary>
        /// Aliases of the two DbEngine values; every registration below passes one of them as the
        /// engine half of its key.
        /// </summary>
        private static readonly DbEngine SqlServer = DbEngine.SQLServer;
        private static readonly DbEngine Sqlite = DbEngine.SqLite;

        /// <summary>
        /// Shared registry behind all three GetInstance overloads. It stays null until Initialize
        /// runs, and while it is null any GetInstance call throws NullReferenceException.
        /// </summary>
        private static IVersionSpecificDalFactory factory;

        /// <summary>
        /// Returns one of two already-built implementations, chosen by engine. C# evaluates
        /// arguments at the call site, so both constructors have run with the same connection
        /// string before this method is reached, and the unused object is dropped. The constraints
        /// TV1 : T and TV2 : T let both branches of the conditional convert to the return type T.
        /// </summary>
        private static T CreateDal<T, TV1, TV2>(string connectionString, TV1 sqLiteImpl, TV2 sqlServerImpl)
            where TV2 : T
            where TV1 : T
        {
            // Any engine other than SQLite falls through to the SQL Server implementation.
            return DatabaseConnectionManager.GetDbEngine(connectionString) == DbEngine.SqLite
                ? sqLiteImpl
                : sqlServerImpl;
        }

        /// <summary>
        /// Built directly from the connection string, outside the versioned registry, so creating
        /// it never reads the shared factory field and works before Initialize.
        /// </summary>
        public static IVersionDal CreateVersionDal(string connectionString) =>
            CreateDal<IVersionDal, SqliteVersionDal, VersionDal>(connectionString,
                new SqliteVersionDal(connectionString),
                new VersionDal(connectionString));

        /// <summary>
        /// Same engine switch: a connection string that GetDbEngine reports as SQLite yields
        /// SqliteDatabaseDal, and any other engine value yields SqlServerDatabaseDal.
        /// </summary>
        public static IDatabaseDal CreateDatabaseDal(string connectionString) =>
            CreateDal<IDatabaseDal, SqliteDatabaseDal, SqlServerDatabaseDal>(connectionString,
                new SqliteDatabaseDal(connectionString),
                new SqlServerDatabaseDal(connectionString));

        /// <summary>
        /// Also used by CreateSqlServerFileStreamDalBase to read the filestream type while a
        /// versioned DAL is being created.
        /// </summary>
        public static ISettingsDal CreateSettingsDal(string connectionString) =>
            CreateDal<ISettingsDal, SqliteSettingsDal, SqlServerSettingsDal>(connectionString,
                new SqliteSettingsDal(connectionString),
                new SqlServerSettingsDal(connectionString));

        /// <summary>
        /// No engine switch here: the same LicenceDal class is returned whatever engine the
        /// connection string names.
        /// </summary>
        public static Infrastructure.Licensing.ILicenceDal CreateLicenceDal(string connectionString) =>
            new Infrastructure.Licensing.LicenceDal(connectionString);

        /// <summary>
        /// Lookup keyed by a session's context; resolving the version and engine from it is done by
        /// the injected factory.
        /// </summary>
        public static T GetInstance<T>(ISessionContext sessionContext) => factory.GetInstance<T>(sessionContext);
        /// <summary>
        /// Lookup keyed by a connection context alone.
        /// </summary>
        public static T GetInstance<T>(ConnectionContextBase contextConnection) => factory.GetInstance<T>(contextConnection);
        /// <summary>
        /// Lookup with an explicit schema version supplied by the caller, together with the
        /// connection context.
        /// </summary>
        public static T GetInstance<T>(Version version, ConnectionContextBase connectionContext) => factory.GetInstance<T>(version, connectionContext);

        /// <summary>
        /// Installs the shared factory. Without overwrite, the first non-null factory stays: later
        /// calls do nothing, and a call made while the field is null stores the injected value even
        /// if that value is null. With overwrite, the field is replaced unconditionally, null
        /// included.
        /// </summary>
        internal static void Initialize(IVersionSpecificDalFactory injectedFactory, bool overwrite = false)
        {
            if (overwrite)
            {
                factory = injectedFactory;
            }
            else
            {
                // Example: Initialize(a) then Initialize(b) leaves a; a following Initialize(b,
                // true) leaves b.
                factory = factory ?? injectedFactory;
            }
        }

        /// <summary>
        /// Builds a complete registry on every call, even when the field is already set and the
        /// null-coalescing branch discards the new registry.
        /// </summary>
        public static void Initialize() => Initialize(createVersionSpecificDalFactory());

        /// <summary>
        /// WARNING - this method contains a lot of boilerplate code
        /// </summary>
        internal static VersionSpecificDalFactory createVersionSpecificDalFactory()
        {
            // Each RegisterFactory call stores a lambda, not an instance. The DAL constructors run
            // only when the registry invokes that lambda with the connection context as x, so this
            // method itself constructs no DAL.
            var factory = new VersionSpecificDalFactory();

            //
            // ChannelMetaData
            //
            factory.RegisterFactory<IChannelMetaDataDal, SqlServerChannelMetaDataDal>(V1, SqlServer, x => new SqlServerChannelMetaDataDal(x));
            factory.RegisterFactory<IChannelMetaDataDal, SqliteChannelMetaDataDal>(V1, Sqlite, x => new SqliteChannelMetaDataDal(x));

            //
            // SessionMetaData
            //
            factory.RegisterFactory<ISessionMetaDataDal, SqlServerSessionMetaDataDal>(V1, SqlServer, x => new SqlServerSessionMetaDataDal(x));
            factory.RegisterFactory<ISessionMetaDataDal, SqliteSessionMetaDataDal>(V1, Sqlite, x => new SqliteSessionMetaDataDal(x));


            //
            // RowDefinition
            //
            factory.RegisterFactory<IRowDefinitionDal, SqlServerRowDefinitionDal>(V1, SqlServer, x => new SqlServerRowDefinitionDal(x));
            factory.RegisterFactory<IRowDefinitionDal, SqliteRowDefinitionDal>(V1, Sqlite, x => new SqliteRowDefinitionDal(x));

            //
            // ScalarDataDefinition
            //
            factory.RegisterFactory<IScalarDataDefinitionDal, SqlServerScalarDataDefinitionDal>(V1, SqlServer, x => new SqlServerScalarDataDefinitionDal(x));
            factory.RegisterFactory<IScalarDataDefinitionDal, SqliteScalarDataDefinitionDal>(V1, Sqlite, x => new SqliteScalarDataDefinitionDal(x));

            //
            // SessionDal
            //
            factory.RegisterFactory<ISessionDal, SqlServerSessionDal>(V1, SqlServer, x => new SqlServerSessionDal(x));
            // The SQL Server session DAL has three registrations that differ only by version (1.0,
            // 1.49 and 1.51), each with its own class; SQLite repeats the same three versions
            // below.
            factory.RegisterFactory<ISessionDal, SqlServerSessionDal>(V1_49, SqlServer, x => new SqlServerSessionDalV2(x));
            factory.RegisterFactory<ISessionDal, SqlServerSessionDal>(V1_51, SqlServer, x => new SqlServerSessionDalV3(x));
            factory.RegisterFactory<ISessionDal, SqliteSessionDal>(V1, Sqlite, x => new SqliteSessionDal(x));
            factory.RegisterFactory<ISessionDal, SqliteSessionDal>(V1_49, Sqlite, x => new SqliteSessionDalV2(x));
            factory.RegisterFactory<ISessionDal, SqliteSessionDal>(V1_51, Sqlite, x => new SqliteSessionDalV3(x));

            //
            // AuditDal
            //
            factory.RegisterFactory<IAuditDal, SqlServerAuditDal>(V1, SqlServer, x => new SqlServerAuditDal(x));
            factory.RegisterFactory<IAuditDal, SqliteAuditDal>(V1, Sqlite, x => new SqliteAuditDal(x));

            //
            // SessionQueryDal
            //
            factory.RegisterFactory<ISessionQueryDal, SqlServerSessionQueryDal>(V1, SqlServer, x => new SqlServerSessionQueryDal(x));
            factory.RegisterFactory<ISessionQueryDal, SqliteSessionQueryDal>(V1, Sqlite, x => new SqliteSessionQueryDal(x));

            //
            // LapDal
            //
            factory.RegisterFactory<ILapDal, SqlServerLapDal>(V1, SqlServer, x => new SqlServerLapDal(x));
            factory.RegisterFactory<ILapDal, SqlServerLapDalV2>(V1_46, SqlServer, x => new SqlServerLapDalV2(x));
            factory.RegisterFactory<ILapDal, SqlServerLapDalV3>(V1_52, SqlServer, x => new SqlServerLapDalV3(x));
            factory.RegisterFactory<ILapDal, SqlServerLapDalV3>(V1_56, SqlServer, x => new SqlServerLapDalV4(x));
            // SQLite has a single lap registration at 1.0 against four SQL Server ones (1.0, 1.46,
            // 1.52, 1.56), so the version steps of one engine say nothing about the other.
            factory.RegisterFactory<ILapDal, SqliteLapDal>(V1, Sqlite, x => new SqliteLapDal(x));

            // MarkerDal
            factory.RegisterFactory<IMarkerDal, SqlServerMarkerDalV0>(V1, SqlServer, x => new SqlServerMarkerDalV0(x));
            // The marker DALs are the only registrations at 1.57, and that step applies to both
            // engines.
            factory.RegisterFactory<IMarkerDal, SqlServerMarkerDalV1>(V1_57, SqlServer, x => new SqlServerMarkerDalV1(x));
            factory.RegisterFactory<IMarkerDal, SqliteMarkerDalV0>(V1, Sqlite, x => new SqliteMarkerDalV0(x));
            factory.RegisterFactory<IMarkerDal, SqliteMarkerDalV1>(V1_57, Sqlite, x => new SqliteMarkerDalV1(x));

            //
            // LapMapDal
            //
            factory.RegisterFactory<IMapDal<LapMapBase>, SqlServerLapMapDal>(V1, SqlServer, x => new SqlServerLapMapDal(x));
            factory.RegisterFactory<IMapDal<LapMapBase>, SqliteLapMapDal>(V1, Sqlite, x => new SqliteLapMapDal(x));

            //
            // MapDal
            //
            factory.RegisterFactory<IMapDal<MapBase>, SqlServerMapDal>(V1, SqlServer, x => new SqlServerMapDal(x));
            factory.RegisterFactory<IMapDal<MapBase>, SqliteMapDal>(V1, Sqlite, x => new SqliteMapDal(x));

            //
            // LapDataItemDal
            //
            factory.RegisterFactory<IItemsDal<LapDataItem>, SqlServerLapItemsDal>(V1, SqlServer,x => new SqlServerLapItemsDal(x));
            factory.RegisterFactory<IItemsDal<LapDataItem>, SqliteLapItemsDal>(V1, Sqlite, x => new SqliteLapItemsDal(x));

            //
            // LapConstant
            //
            factory.RegisterFactory<IItemsDal<LapConstant>, SqlServerLapConstantsDal>(V1, SqlServer, x => new SqlServerLapConstantsDal(x));
            factory.RegisterFactory<IItemsDal<LapConstant>, SqliteLapConstantsDal>(V1, Sqlite, x => new SqliteLapConstantsDal(x));

            //
            // SessionDataItem
            //
            factory.RegisterFactory<IItemsDal<SessionDataItem>, SqlServerSessionItemsDal>(V1, SqlServer, x => new SqlServerSessionItemsDal(x));
            // SQL Server session items change at 1.55, while SQLite keeps its 1.0 class.
            factory.RegisterFactory<IItemsDal<SessionDataItem>, SqlServerSessionItemsDalV2>(V1_55, SqlServer, x => new SqlServerSessionItemsDalV2(x));
            factory.RegisterFactory<IItemsDal<SessionDataItem>, SqliteSessionItemsDal>(V1, Sqlite, x => new SqliteSessionItemsDal(x));

            //
            // Constant
            //
            factory.RegisterFactory<IItemsDal<Constant>, SqlServerConstantsDal>(V1, SqlServer, x => new SqlServerConstantsDal(x));
            factory.RegisterFactory<IItemsDal<Constant>, SqliteConstantsDal>(V1, Sqlite, x => new SqliteConstantsDal(x));

            //
            // BinaryDataItems
            //
            factory.RegisterFactory<IBinaryDataItemsDal, SqlServerBinaryDataItemsDal>(V1, SqlServer, x => new SqlServerBinaryDataItemsDal(x));
            factory.RegisterFactory<IBinaryDataItemsDal, SqliteBinaryDataItemsDal>(V1, Sqlite, x => new SqliteBinaryDataItemsDal(x));

            //
            // Statistics
            //
            factory.RegisterFactory<IStatisticsDal, SqlServerStatisticsDal>(V1, SqlServer, x => new SqlServerStatisticsDal(x));
            factory.RegisterFactory<IStatisticsDal, SqliteStatisticsDal>(V1, Sqlite, x => new SqliteStatisticsDal(x));

            //
            // ConfigurationSet
            //
            factory.RegisterFactory<IConfigurationSetDal, SqlServerConfigurationSetDal>(V1, SqlServer, x => new SqlServerConfigurationSetDal(x));
            // Configuration sets step at 1.53 for both engines.
            factory.RegisterFactory<IConfigurationSetDal, SqlServerConfigurationSetDalV2>(V1_53, SqlServer, x => new SqlServerConfigurationSetDalV2(x));
            factory.RegisterFactory<IConfigurationSetDal, SqliteConfigurationSetDal>(V1, Sqlite, x => new SqliteConfigurationSetDal(x));
            factory.RegisterFactory<IConfigurationSetDal, SqliteConfigurationSetDalV2>(V1_53, Sqlite, x => new SqliteConfigurationSetDalV2(x));

            //
            // Session ConfigurationSet
            //
            factory.RegisterFactory<ISessionConfigurationSetDal, SqlServerSessionConfigurationSetDal>(V1, SqlServer, x => new SqlServerSessionConfigurationSetDal(x));
            factory.RegisterFactory<ISessionConfigurationSetDal, SqliteSessionConfigurationSetDal>(V1, Sqlite, x => new SqliteSessionConfigurationSetDal(x));

            //
            // RDAUnlockList
            //
            factory.RegisterFactory<IRdaUnlockListDal, SqlServerRdaUnlockListDal>(V1, SqlServer, x => new SqlServerRdaUnlockListDal(x));
            factory.RegisterFactory<IRdaUnlockListDal, SqliteRdaUnlockListDal>(V1, Sqlite, x => new SqliteRdaUnlockListDal(x));

            //
            // BinaryDataStoreFilestream
            //

            // Deprecated but necessary as existing database might not be moved to the new File Stream type
            factory.RegisterFactory<IBinaryDataStoreFilestreamDal, SqlServerBinaryDataStoreFilestreamDal>(V1, SqlServer, x => new SqlServerBinaryDataStoreFilestreamDal(x));
            // The SQL Server binary-store filestream DAL steps at 1.47 and again at 1.49, while
            // SQLite stays on its 1.0 class.
            factory.RegisterFactory<IBinaryDataStoreFilestreamDal, SqlServerBinaryDataStoreFilestreamDalV2>(V1_47, SqlServer, x => new SqlServerBinaryDataStoreFilestreamDalV2(x));
            factory.RegisterFactory<IBinaryDataStoreFilestreamDal, SqlServerBinaryDataStoreFilestreamDalV3>(V1_49, SqlServer, x => new SqlServerBinaryDataStoreFilestreamDalV3(x));
            factory.RegisterFactory<IBinaryDataStoreFilestreamDal, SqliteBinaryDataStoreFilestreamDal>(V1, Sqlite, x => new SqliteBinaryDataStoreFilestreamDal(x));

            //
            // ConfigurationSetItemDal
            //

            // Conversion
            factory.RegisterFactory<IConfigurationSetItemDal<ConversionBase>, SqlServerConversionDal>(V1, SqlServer, x => new SqlServerConversionDal(x));
            factory.RegisterFactory<IConfigurationSetItemDal<ConversionBase>, SqliteConversionDal>(V1, Sqlite, x => new SqliteConversionDal(x));
            
            // ErrorDefinition
            factory.RegisterFactory<IConfigurationSetItemDal<ErrorDefinition>, SqlServerErrorDefinitionDal>(V1, SqlServer, x => new SqlServerErrorDefinitionDal(x));
            factory.RegisterFactory<IConfigurationSetItemDal<ErrorDefinition>, SqliteErrorDefinitionDal>(V1, Sqlite, x => new SqliteErrorDefinitionDal(x));
           
            // EventDefinition
            factory.RegisterFactory<IConfigurationSetItemDal<EventDefinition>, SqlServerEventDefinitionDal>(V1, SqlServer, x => new SqlServerEventDefinitionDal(x));
            // Every 1.44 registration is SQL Server only: event definitions here, then groups and
            // parameters.
            factory.RegisterFactory<IConfigurationSetItemDal<EventDefinition>, SqlServerEventDefinitionDalV2>(V1_44, SqlServer, x => new SqlServerEventDefinitionDalV2(x));
            factory.RegisterFactory<IConfigurationSetItemDal<EventDefinition>, SqliteEventDefinitionDal>(V1, Sqlite, x => new SqliteEventDefinitionDal(x));
            
            // IGroupDal
            factory.RegisterFactory<IGroupDal, SqlServerApplicationGroupDal>(V1, SqlServer, x => new SqlServerApplicationGroupDal(x));
            factory.RegisterFactory<IGroupDal, SqlServerApplicationGroupDalV2>(V1_44, SqlServer, x => new SqlServerApplicationGroupDalV2(x));
            factory.RegisterFactory<IGroupDal, SqliteApplicationGroupDal>(V1, Sqlite, x => new SqliteApplicationGroupDal(x));

            // Parameter
            factory.RegisterFactory<IParameterDal, SqlServerParameterDal>(V1, SqlServer, x => new SqlServerParameterDal(x));
            factory.RegisterFactory<IParameterDal, SqlServerParameterDalV2>(V1_44, SqlServer, x => new SqlServerParameterDalV2(x));
            // Parameters step at 1.44 and 1.49 for SQL Server, but only at 1.49 for SQLite.
            factory.RegisterFactory<IParameterDal, SqlServerParameterDalV3>(V1_49, SqlServer, x => new SqlServerParameterDalV3(x));
            factory.RegisterFactory<IParameterDal, SqliteParameterDal>(V1, Sqlite, x => new SqliteParameterDal(x));
            factory.RegisterFactory<IParameterDal, SqliteParameterDalV2>(V1_49, Sqlite, x => new SqliteParameterDalV2(x));

            //
            // ConfigurationSetChildItemDal
            //
            factory.RegisterFactory<IConfigurationSetChildItemsDal, SqlServerConfigurationSetChildItemsDal>(V1, SqlServer, x => new SqlServerConfigurationSetChildItemsDal(x));
            // Child items change at 1.49 for SQL Server only.
            factory.RegisterFactory<IConfigurationSetChildItemsDal, SqlServerConfigurationSetChildItemsDalV2>(V1_49, SqlServer, x => new SqlServerConfigurationSetChildItemsDalV2(x));
            factory.RegisterFactory<IConfigurationSetChildItemsDal, SqliteConfigurationSetChildItemsDal>(V1, Sqlite, x => new SqliteConfigurationSetChildItemsDal(x));

            //
            // FileStreamDAL
            //
            factory.RegisterFactory<IFileStreamDal, SqlServerMatFileStreamDal>(V1, SqlServer, x => new SqlServerMatFileStreamDal(x));
            // From 1.48 the SQL Server filestream class is not fixed: the helper below reads the
            // configured filestream type each time it creates a DAL and returns a native or a Mat
            // implementation. Below 1.48 the Mat class is used directly.
            factory.RegisterFactory<IFileStreamDal, SqlServerFileStreamDalBase>(V1_48, SqlServer, x => CreateSqlServerFileStreamDalBase(x));
            factory.RegisterFactory<IFileStreamDal, SqliteFilestreamDal>(V1, Sqlite, x => new SqliteFilestreamDal(x));

            // FastConfigurationDal
            factory.RegisterFactory<IFastConfigurationDal, NullFastConfigurationDal>(V1, SqlServer, x => new NullFastConfigurationDal(x));
            factory.RegisterFactory<IFastConfigurationDal, NullFastConfigurationDal>(V1, Sqlite, x => new NullFastConfigurationDal(x));
            factory.RegisterFactory<IFastConfigurationDal, SqlServerFastConfigurationDal>(V1_53, SqlServer, x => new SqlServerFastConfigurationDal(x));
            factory.RegisterFactory<IFastConfigurationDal, SqliteFastConfigurationDal>(V1_53, Sqlite, x => new SqliteFastConfigurationDal(x));

            // The filled registry goes to Initialize(), which keeps it only if no factory is
            // already set.
            return factory;
        }

        /// <summary>
        /// Resolves the SQL Server filestream implementation for one context. A new settings DAL is
        /// built from the context's connection string on every call, so GetFileStreamType is
        /// queried again for each DAL created.
        /// </summary>
        private static SqlServerFileStreamDalBase CreateSqlServerFileStreamDalBase(ConnectionContextBase context)
        {
            // TypeOf converts the stored setting to a FileStreamType before the switch.
            // CreateSettingsDal picks the settings implementation from the connection string, not
            // from the engine this helper is registered under.
            var filestreamType = FileStreamTypeHelper.TypeOf(CreateSettingsDal(context.ConnectionString).GetFileStreamType());
            switch (filestreamType)
            {
                // Example: a database whose setting converts to Native gets
                // SqlServerNativeFileStreamDal, and one whose setting converts to Mat gets
                // SqlServerMatFileStreamDal, the same class used below 1.48.
                case FileStreamType.Native:
                    return new SqlServerNativeFileStreamDal(context);
                case FileStreamType.Mat:
                    return new SqlServerMatFileStreamDal(context);
                // Any other FileStreamType throws InvalidOperationException naming the value.
                // There is no fallback to Mat, so the exception comes out of the lambda registered
                // at 1.48 when the registry invokes it.
                default:
                    throw new InvalidOperationException($"Unsupported filestream type: {filestreamType}");
            }
        }
    }
}
