using System.Data.SqlClient;
using PRIDETIX.SqlRaceDistribution.Messaging.Base;

namespace PRIDETIX.SqlRaceDistribution.Messaging.Handshake
{
    /// <summary>
    /// Undoes distribution on a SQL Race server: the binding to another server, or this server's
    /// own endpoint.
    /// </summary>
    public class HandshakeDisconnect : HandshakeBase
    {
        /// <summary>
        /// Each drop checks that the object exists, so disconnecting twice, or from a server never
        /// bound, runs without error.
        /// </summary>
        private const string DropRoute =
            @"IF EXISTS (SELECT 1 FROM sys.routes WHERE name = @route)
              BEGIN
                  DECLARE @sql nvarchar(max) = N'DROP ROUTE ' + QUOTENAME(@route);
                  EXEC (@sql);
              END";

        private const string DropCertificate =
            @"IF CERT_ID(@certificate) IS NOT NULL
              BEGIN
                  DECLARE @sql nvarchar(max) = N'DROP CERTIFICATE ' + QUOTENAME(@certificate);
                  EXEC (@sql);
              END";

        /// <summary>
        /// The user is dropped before the login it maps to, so no user without a login is left in
        /// master.
        /// </summary>
        private const string DropLogin =
            @"IF USER_ID(@login) IS NOT NULL
              BEGIN
                  DECLARE @u nvarchar(max) = N'DROP USER ' + QUOTENAME(@login);
                  EXEC (@u);
              END
              IF SUSER_ID(@login) IS NOT NULL
              BEGIN
                  DECLARE @l nvarchar(max) = N'DROP LOGIN ' + QUOTENAME(@login);
                  EXEC (@l);
              END";

        private const string DropEndpoint =
            @"IF EXISTS (SELECT 1 FROM sys.endpoints WHERE name = @endpoint)
              BEGIN
                  DECLARE @sql nvarchar(max) = N'DROP ENDPOINT ' + QUOTENAME(@endpoint);
                  EXEC (@sql);
              END";

        public HandshakeDisconnect(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Removes the route to the named server (its key, '\' already replaced by '_') and the
        /// login and certificate through which it connected.
        /// </summary>
        public void DisconnectFromServer(string serverName)
        {
            Run(() =>
            {
                var serverKey = DistributionNames.ServerKey(serverName);

                using (var database = SqlCommands.Open(ConnectionString))
                {
                    // The route lives in the connection's database, the login and certificate in
                    // master.
                    SqlCommands.Execute(database, DropRoute, ("@route", DistributionNames.Route(serverKey)));
                }

                using (var master = SqlCommands.Open(SqlCommands.Master(ConnectionString)))
                {
                    // The certificate goes before the login: it is owned by the login's user, and
                    // a user that owns a certificate cannot be dropped.
                    SqlCommands.Execute(master, DropCertificate, ("@certificate", DistributionNames.Certificate(serverKey)));
                    SqlCommands.Execute(master, DropLogin, ("@login", DistributionNames.Login(serverKey)));
                }

                Notify("Disconnection completed successfully.");
            });
        }

        /// <summary>
        /// Drops this server's endpoint, its certificate and, when nothing else needs it, the
        /// master key (the server's refusal is reported and the drop goes on).
        /// </summary>
        public void DropServerEndpoint()
        {
            Run(() =>
            {
                Notify("Removing server endpoint " + DistributionNames.EndpointName);

                using (var master = SqlCommands.Open(SqlCommands.Master(ConnectionString)))
                {
                    var serverKey = DistributionNames.ServerKey(SqlCommands.ServerName(master));
                    // The endpoint goes before its certificate, which cannot be dropped while an
                    // endpoint authenticates with it.
                    SqlCommands.Execute(master, DropEndpoint, ("@endpoint", DistributionNames.EndpointName));
                    SqlCommands.Execute(master, DropCertificate, ("@certificate", DistributionNames.Certificate(serverKey)));

                    try
                    {
                        // The server refuses while anything still depends on the master key; that
                        // message is passed on and the success notice still follows.
                        SqlCommands.Execute(master, "IF EXISTS (SELECT 1 FROM sys.symmetric_keys WHERE name = '##MS_DatabaseMasterKey##') DROP MASTER KEY");
                    }
                    catch (SqlException ex)
                    {
                        Notify(ex.Message);
                    }
                }

                Notify("Drop server endpoint completed successfully");
            });
        }
    }
}
