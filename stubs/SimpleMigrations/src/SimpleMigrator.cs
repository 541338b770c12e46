// Stand-in for Simple.Migrations' SimpleMigrator: finds the migrations of an assembly and applies the pending ones in version order.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace SimpleMigrations
{
    public class SimpleMigrator
    {
        private readonly Assembly migrationsAssembly;
        private readonly IDatabaseProvider<DbConnection> databaseProvider;
        private readonly ILogger logger;
        private List<(long Version, string Description, Type Type)> migrations;

        public SimpleMigrator(Assembly migrationsAssembly, IDatabaseProvider<DbConnection> databaseProvider, ILogger logger = null)
        {
            this.migrationsAssembly = migrationsAssembly ?? throw new ArgumentNullException(nameof(migrationsAssembly));
            this.databaseProvider = databaseProvider ?? throw new ArgumentNullException(nameof(databaseProvider));
            this.logger = logger;
        }

        /// <summary>The newest applied version, read by Load.</summary>
        public long CurrentVersion { get; private set; }

        /// <summary>Finds the migrations and reads the current version from the database.</summary>
        public void Load()
        {
            var found = new List<(long Version, string Description, Type Type)>();
            foreach (var type in migrationsAssembly.GetTypes())
            {
                if (type.IsAbstract || !typeof(Migration).IsAssignableFrom(type))
                {
                    continue;
                }

                var attribute = type.GetCustomAttribute<MigrationAttribute>();
                if (attribute == null)
                {
                    continue;
                }

                found.Add((attribute.Version, attribute.Description ?? type.Name, type));
            }

            var duplicate = found.GroupBy(m => m.Version).FirstOrDefault(g => g.Count() > 1);
            if (duplicate != null)
            {
                throw new InvalidOperationException($"More than one migration has version {duplicate.Key}.");
            }

            migrations = found.OrderBy(m => m.Version).ToList();
            // A stored version that no migration has is accepted here; Simple.Migrations throws
            // for it.
            CurrentVersion = databaseProvider.EnsureCreatedAndGetCurrentVersion();
        }

        /// <summary>Applies each migration newer than the current version, in ascending version order, each in its own transaction.</summary>
        public void MigrateToLatest()
        {
            if (migrations == null)
            {
                throw new InvalidOperationException("Load must be called before migrating.");
            }

            var connection = databaseProvider.Connection;
            foreach (var pending in migrations.Where(m => m.Version > CurrentVersion))
            {
                logger?.Info($"Migrating to {pending.Version}: {pending.Description}");
                var migration = (Migration)Activator.CreateInstance(pending.Type, nonPublic: true);
                using (var transaction = connection.BeginTransaction())
                {
                    migration.RunUp(connection, transaction);
                    databaseProvider.UpdateVersion(pending.Version, pending.Description, transaction);
                    transaction.Commit();
                }

                CurrentVersion = pending.Version;
            }
        }
    }
}
