// Stand-in for Simple.Migrations' SqliteDatabaseProvider: keeps the applied versions in a VersionInfo table of the SQLite database.
using System;
using System.Data;
using System.Data.Common;

namespace SimpleMigrations.DatabaseProvider
{
    public class SqliteDatabaseProvider : IDatabaseProvider<DbConnection>
    {
        public SqliteDatabaseProvider(DbConnection connection)
        {
            Connection = connection ?? throw new ArgumentNullException(nameof(connection));
        }

        public DbConnection Connection { get; }

        public string TableName { get; set; } = "VersionInfo";

        public long EnsureCreatedAndGetCurrentVersion()
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }

            using (var command = Connection.CreateCommand())
            {
                command.CommandText = $@"CREATE TABLE IF NOT EXISTS [{TableName}] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    [Version] INTEGER NOT NULL,
    [AppliedOn] DATETIME NOT NULL,
    [Description] TEXT NOT NULL)";
                command.ExecuteNonQuery();

                command.CommandText = $"SELECT [Version] FROM [{TableName}] ORDER BY [Id] DESC LIMIT 1";
                var version = command.ExecuteScalar();
                return version == null || version is DBNull ? 0 : Convert.ToInt64(version);
            }
        }

        public void UpdateVersion(long version, string description, DbTransaction transaction)
        {
            using (var command = Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = $"INSERT INTO [{TableName}] ([Version], [AppliedOn], [Description]) VALUES (@Version, @AppliedOn, @Description)";
                AddParameter(command, "@Version", version);
                AddParameter(command, "@AppliedOn", DateTime.UtcNow);
                AddParameter(command, "@Description", description ?? string.Empty);
                command.ExecuteNonQuery();
            }
        }

        private static void AddParameter(DbCommand command, string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }
    }
}
