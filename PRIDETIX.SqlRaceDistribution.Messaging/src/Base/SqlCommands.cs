using System.Data.SqlClient;

namespace PRIDETIX.SqlRaceDistribution.Messaging.Base
{
    /// <summary>
    /// Runs parameterised batches. Object names and DDL values reach the server as parameters and
    /// the batches quote them there (QUOTENAME) before running the DDL they build.
    /// </summary>
    internal static class SqlCommands
    {
        public static SqlConnection Open(string connectionString)
        {
            var connection = new SqlConnection(connectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// The same server with the master database, where endpoints, logins and their
        /// certificates live.
        /// </summary>
        public static string Master(string connectionString)
        {
            return new SqlConnectionStringBuilder(connectionString) { InitialCatalog = "master" }.ConnectionString;
        }

        public static void Execute(SqlConnection connection, string sql, params (string Name, object Value)[] parameters)
        {
            using (var command = Create(connection, sql, parameters))
            {
                command.ExecuteNonQuery();
            }
        }

        public static object Scalar(SqlConnection connection, string sql, params (string Name, object Value)[] parameters)
        {
            using (var command = Create(connection, sql, parameters))
            {
                var value = command.ExecuteScalar();
                return value is System.DBNull ? null : value;
            }
        }

        public static SqlCommand Create(SqlConnection connection, string sql, params (string Name, object Value)[] parameters)
        {
            var command = new SqlCommand(sql, connection);
            foreach (var (name, value) in parameters)
            {
                command.Parameters.AddWithValue(name, value ?? System.DBNull.Value);
            }

            return command;
        }

        public static string ServerName(SqlConnection connection)
        {
            return (string)Scalar(connection, "SELECT @@SERVERNAME");
        }
    }
}
