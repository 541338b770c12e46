using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Interfaces;
using ServiceLocator = PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl.ServiceLocator;

namespace PRIDETIX.SqlRace.Framework
{
    /// <summary>
    /// The host's view of the database connections saved for SQL Race: those of SQL Race's own
    /// connection manager.
    /// </summary>
    internal class ConnectionManager : IConnectionManager
    {
        public IEnumerable<IDatabaseConnection> GetDataBaseConnections()
        {
            return ServiceLocator.GetInstance<Domain.IConnectionManager>().GetDatabaseConnections();
        }

        /// <summary>
        /// The connection manager dialog is not part of this build (no part holds it).
        /// </summary>
        public void ShowConnectionManager()
        {
            throw new NotSupportedException("The SQL Race connection manager dialog is not available.");
        }
    }
}
