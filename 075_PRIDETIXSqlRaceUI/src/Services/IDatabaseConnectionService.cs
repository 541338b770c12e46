/*
 * Declares the database connection service: a synchronous list query, an asynchronous request
 * paired with two events, and a call that shows a connection manager.
 */
namespace PRIDETIX.SqlRace.UI.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using PRIDETIX.SqlRace.UI.Model;

    /// <summary>
    /// InheritedExport makes MEF export every implementing class under this interface.
    /// </summary>
    [InheritedExport]
    internal interface IDatabaseConnectionService
    {
        event EventHandler<DatabaseConnectionArgs> GetValidDatabaseConnectionCompleted;
        event Action<List<DatabaseConnection>> DatabaseConnectionsUpdated;
        void GetValidDatabaseConnectionsAsync();
        void ShowConnectionManager();
        List<DatabaseConnection> GetDatabaseConnections();
    }
}
