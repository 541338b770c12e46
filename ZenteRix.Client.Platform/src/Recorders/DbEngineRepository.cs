using System;
using PRIDETIX.SqlRace.Domain;
using ZenteRix.Platform.Recorders;

namespace ZenteRix.Client.Platform.Recorders
{
    /// <summary>
    /// <see cref="IDbEngineRepository"/> over SQL Race's engines (SQL Server, SQLite); SQL Server is the default.
    /// </summary>
    public sealed class DbEngineRepository : IDbEngineRepository
    {
        public IDbEngine GetDbEngineFromIdentifierOrDefault(string identifier)
        {
            return new SqlRaceDbEngine(Enum.TryParse(identifier, true, out DbEngine engine) && engine != DbEngine.None ? engine : DbEngine.SQLServer);
        }
    }
}
