/*
 * Carries one database connection as event data, set once in the constructor, for the connection
 * service's completion events handled by the option dialogs.
 */
using System;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.IoC;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.UI.Model;

namespace PRIDETIX.SqlRace.UI.Services
{
    internal class DatabaseConnectionArgs : EventArgs
    {
        public DatabaseConnectionArgs(DatabaseConnection databaseConnection)
        {
            Connection = databaseConnection;
        }

        public DatabaseConnection Connection { get; private set; }
    }
}
