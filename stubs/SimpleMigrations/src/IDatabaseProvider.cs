// Stand-in for Simple.Migrations' IDatabaseProvider: the store of the applied migration versions.
using System.Data.Common;

namespace SimpleMigrations
{
    public interface IDatabaseProvider<TConnection> where TConnection : DbConnection
    {
        /// <summary>The connection the migrations run on.</summary>
        TConnection Connection { get; }

        /// <summary>Creates the version table when missing and returns the newest applied version (0 for none).</summary>
        long EnsureCreatedAndGetCurrentVersion();

        /// <summary>Records an applied migration, inside the migration's transaction.</summary>
        void UpdateVersion(long version, string description, DbTransaction transaction);
    }
}
