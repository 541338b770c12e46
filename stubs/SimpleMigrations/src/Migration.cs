// Stand-in for Simple.Migrations' Migration base class: a schema step that runs its SQL on the migrator's connection.
using System.Data.Common;

namespace SimpleMigrations
{
    public abstract class Migration
    {
        /// <summary>The connection the migrator runs this migration on.</summary>
        protected DbConnection Connection { get; private set; }

        /// <summary>The transaction this migration runs in; its commands join it.</summary>
        private DbTransaction transaction;

        protected abstract void Up();

        protected abstract void Down();

        /// <summary>Runs the SQL (one or more statements) on the migration's connection.</summary>
        protected void Execute(string sql)
        {
            using (var command = CreateCommand(sql))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>Creates a command for the SQL on the migration's connection and transaction.</summary>
        protected DbCommand CreateCommand(string sql)
        {
            var command = Connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction;
            return command;
        }

        internal void RunUp(DbConnection connection, DbTransaction migrationTransaction)
        {
            Connection = connection;
            transaction = migrationTransaction;
            try
            {
                Up();
            }
            finally
            {
                Connection = null;
                transaction = null;
            }
        }
    }
}
