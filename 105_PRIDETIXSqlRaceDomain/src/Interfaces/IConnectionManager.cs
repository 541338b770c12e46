/*
 * Declares a source of database connections, each exposing a friendly name and a connection
 * string, plus a call that shows a connection manager.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Interfaces
{

    public interface IConnectionManager
    {
        IEnumerable<IDatabaseConnection> GetDataBaseConnections();
        void ShowConnectionManager();
    }


    public interface IDatabaseConnection
    {
        string FriendlyName { get; }
        string GetConnectionString();
    }
}
