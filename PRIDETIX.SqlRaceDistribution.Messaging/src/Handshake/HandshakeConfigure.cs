using System;
using System.Data.SqlClient;
using PRIDETIX.SqlRaceDistribution.Messaging.Base;

namespace PRIDETIX.SqlRaceDistribution.Messaging.Handshake
{
    /// <summary>
    /// Configures a SQL Race server for distribution: its own Service Broker endpoint and
    /// certificate, and the login, certificate and route through which it accepts and reaches
    /// another server. "Successfully configured!" reports a finished step; any other message is
    /// the server's error text.
    /// </summary>
    public class HandshakeConfigure : HandshakeBase
    {
        /// <summary>
        /// Skipped when a master key already exists, so a rerun keeps the old key and the new
        /// password goes unused. CREATE statements take no parameters, so the value is quoted into
        /// dynamic SQL; QUOTENAME accepts at most 128 characters, and NewPassword gives 37 ("Sr#",
        /// 32 hex digits, "a9").
        /// </summary>
        private const string CreateMasterKey =
            @"IF NOT EXISTS (SELECT 1 FROM sys.symmetric_keys WHERE name = '##MS_DatabaseMasterKey##')
              BEGIN
                  DECLARE @sql nvarchar(max) = N'CREATE MASTER KEY ENCRYPTION BY PASSWORD = ' + QUOTENAME(@password, '''');
                  EXEC (@sql);
              END";

        /// <summary>
        /// Created only when missing, so a rerun keeps the certificate the endpoint already
        /// authenticates with.
        /// </summary>
        private const string CreateOwnCertificate =
            @"IF CERT_ID(@certificate) IS NULL
              BEGIN
                  DECLARE @sql nvarchar(max) = N'CREATE CERTIFICATE ' + QUOTENAME(@certificate) + N' WITH SUBJECT = ' + QUOTENAME(@subject, '''') + N', EXPIRY_DATE = ''20991231''';
                  EXEC (@sql);
              END";

        /// <summary>
        /// Each object is created only when missing, so the step can be repeated, and the GRANT
        /// runs every time. Message type, contract and queue names are the same on every server;
        /// only the service name carries the server key.
        /// </summary>
        private const string CreateBrokerObjects =
            @"IF NOT EXISTS (SELECT 1 FROM sys.service_message_types WHERE name = @messageType)
              BEGIN
                  DECLARE @m nvarchar(max) = N'CREATE MESSAGE TYPE ' + QUOTENAME(@messageType) + N' VALIDATION = NONE';
                  EXEC (@m);
              END
              IF NOT EXISTS (SELECT 1 FROM sys.service_contracts WHERE name = @contract)
              BEGIN
                  DECLARE @c nvarchar(max) = N'CREATE CONTRACT ' + QUOTENAME(@contract) + N' (' + QUOTENAME(@messageType) + N' SENT BY ANY)';
                  EXEC (@c);
              END
              IF NOT EXISTS (SELECT 1 FROM sys.service_queues WHERE name = @queue)
              BEGIN
                  DECLARE @q nvarchar(max) = N'CREATE QUEUE ' + QUOTENAME(@queue);
                  EXEC (@q);
              END
              IF NOT EXISTS (SELECT 1 FROM sys.services WHERE name = @service)
              BEGIN
                  DECLARE @s nvarchar(max) = N'CREATE SERVICE ' + QUOTENAME(@service) + N' ON QUEUE ' + QUOTENAME(@queue) + N' (' + QUOTENAME(@contract) + N')';
                  EXEC (@s);
              END
              DECLARE @g nvarchar(max) = N'GRANT SEND ON SERVICE::' + QUOTENAME(@service) + N' TO PUBLIC';
              EXEC (@g);";

        /// <summary>
        /// This has no existence check of its own; ConfigureServerEndpoint counts matching
        /// endpoints first and stops when one exists.
        /// </summary>
        private const string CreateEndpoint =
            @"DECLARE @sql nvarchar(max) = N'CREATE ENDPOINT ' + QUOTENAME(@endpoint) + N' STATE = STARTED AS TCP (LISTENER_PORT = '
                  + CAST(@port AS nvarchar(10)) + N') FOR SERVICE_BROKER (AUTHENTICATION = CERTIFICATE ' + QUOTENAME(@certificate) + N', ENCRYPTION = SUPPORTED)';
              EXEC (@sql);";

        /// <summary>
        /// A SELECT without FROM always returns one row; either column is NULL when the endpoint or
        /// the certificate is missing.
        /// </summary>
        private const string ReadDetails =
            @"SELECT (SELECT port FROM sys.tcp_endpoints WHERE name = @endpoint), CERTENCODED(CERT_ID(@certificate))";

        /// <summary>
        /// Login and user are created only when missing; the GRANT runs every time. The user takes
        /// the login's name, which CreateRemoteCertificate relies on for AUTHORIZATION.
        /// </summary>
        private const string CreateLogin =
            @"IF SUSER_ID(@login) IS NULL
              BEGIN
                  DECLARE @l nvarchar(max) = N'CREATE LOGIN ' + QUOTENAME(@login) + N' WITH PASSWORD = ' + QUOTENAME(@password, '''');
                  EXEC (@l);
              END
              IF USER_ID(@login) IS NULL
              BEGIN
                  DECLARE @u nvarchar(max) = N'CREATE USER ' + QUOTENAME(@login) + N' FOR LOGIN ' + QUOTENAME(@login);
                  EXEC (@u);
              END
              DECLARE @g nvarchar(max) = N'GRANT CONNECT ON ENDPOINT::' + QUOTENAME(@endpoint) + N' TO ' + QUOTENAME(@login);
              EXEC (@g);";

        /// <summary>
        /// Dropped and created again, so a changed address for the same server replaces the old
        /// one.
        /// </summary>
        private const string CreateRoute =
            @"IF EXISTS (SELECT 1 FROM sys.routes WHERE name = @route)
              BEGIN
                  DECLARE @d nvarchar(max) = N'DROP ROUTE ' + QUOTENAME(@route);
                  EXEC (@d);
              END
              DECLARE @r nvarchar(max) = N'CREATE ROUTE ' + QUOTENAME(@route) + N' WITH SERVICE_NAME = ' + QUOTENAME(@service, '''') + N', ADDRESS = ' + QUOTENAME(@address, '''');
              EXEC (@r);";

        /// <summary>
        /// Created last, so that rebinding an already bound server reports the server's
        /// "certificate ... already exists" error after everything else is in place.
        /// </summary>
        private const string CreateRemoteCertificate =
            @"DECLARE @sql nvarchar(max) = N'CREATE CERTIFICATE ' + QUOTENAME(@certificate) + N' AUTHORIZATION ' + QUOTENAME(@login)
                  + N' FROM BINARY = ' + CONVERT(nvarchar(max), @binary, 1);
              EXEC (@sql);";

        public HandshakeConfigure(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Creates this server's master key, endpoint certificate and Service Broker endpoint on
        /// the given port, and the distribution queue and service in its database.
        /// </summary>
        public void ConfigureServerEndpoint(int port)
        {
            Run(() =>
            {
                string serverKey;
                using (var database = SqlCommands.Open(ConnectionString))
                {
                    // Every name used below comes from this one key, so service, certificate and
                    // the details read later agree.
                    serverKey = DistributionNames.ServerKey(SqlCommands.ServerName(database));
                    // The broker objects go into the connection's own database, before the master
                    // steps, so they exist even when the endpoint check below stops early.
                    SqlCommands.Execute(database, CreateBrokerObjects,
                                        ("@messageType", DistributionNames.MessageTypeName),
                                        ("@contract", DistributionNames.ContractName),
                                        ("@queue", DistributionNames.QueueName),
                                        ("@service", DistributionNames.Service(serverKey)));
                }

                // Master key, certificates and endpoint are server-level objects, so they are
                // created in master.
                using (var master = SqlCommands.Open(SqlCommands.Master(ConnectionString)))
                {
                    // The master key has to come first: the certificate is created without its own
                    // password, and its private key is then protected by the master key.
                    SqlCommands.Execute(master, CreateMasterKey, ("@password", NewPassword()));
                    SqlCommands.Execute(master, CreateOwnCertificate,
                                        ("@certificate", DistributionNames.Certificate(serverKey)),
                                        ("@subject", "SQL Race distribution endpoint " + serverKey));

                    // An existing endpoint ends the step with a message and no success notice; its
                    // port and certificate stay as they are, even when they differ from the
                    // requested ones.
                    var endpoints = (int)SqlCommands.Scalar(master, "SELECT COUNT(*) FROM sys.endpoints WHERE name = @endpoint",
                                                            ("@endpoint", DistributionNames.EndpointName));
                    if (endpoints > 0)
                    {
                        Notify("The endpoint '" + DistributionNames.EndpointName + "' already exists.");
                        return;
                    }

                    // The endpoint authenticates with this server's certificate, created just
                    // above.
                    SqlCommands.Execute(master, CreateEndpoint,
                                        ("@endpoint", DistributionNames.EndpointName),
                                        ("@port", port),
                                        ("@certificate", DistributionNames.Certificate(serverKey)));
                }

                Notify("Successfully configured!");
            });
        }

        /// <summary>
        /// Reads what another server needs to accept this one; null (with a message) when this
        /// server's endpoint is not configured.
        /// </summary>
        public DistributionServerDetails GetDistributionServerDetails()
        {
            using (var master = SqlCommands.Open(SqlCommands.Master(ConnectionString)))
            {
                var serverName = SqlCommands.ServerName(master);
                var serverKey = DistributionNames.ServerKey(serverName);
                using (var command = SqlCommands.Create(master, ReadDetails,
                                                        ("@endpoint", DistributionNames.EndpointName),
                                                        ("@certificate", DistributionNames.Certificate(serverKey))))
                using (var reader = command.ExecuteReader())
                {
                    // ReadDetails always yields exactly one row, so Read's result is not checked.
                    reader.Read();
                    if (reader.IsDBNull(0) || reader.IsDBNull(1))
                    {
                        Notify("The distribution endpoint of " + serverName + " is not configured.");
                        return null;
                    }

                    // The part before '\' of "host\instance": "RIG01\SQLRACE" gives "RIG01"; a
                    // name without '\' is taken whole.
                    var hostName = serverName.Split('\\')[0];
                    // CERTENCODED holds the certificate's public part only, in the form
                    // CreateRemoteCertificate reads back with FROM BINARY.
                    return new DistributionServerDetails(serverName, hostName, reader.GetInt32(0), (byte[])reader.GetValue(1));
                }
            }
        }

        /// <summary>
        /// Lets the given server connect to this one (a login holding its certificate, allowed on
        /// this endpoint) and routes this database's messages for it to its endpoint.
        /// </summary>
        public void ConfigureDistributionFor(DistributionServerDetails details)
        {
            Run(() =>
            {
                // The remote server's key names its route, login and certificate here, so each
                // bound server gets its own set.
                var serverKey = DistributionNames.ServerKey(details.ServerName);

                using (var database = SqlCommands.Open(ConnectionString))
                {
                    // The route belongs in the database that sends the messages.
                    SqlCommands.Execute(database, CreateRoute,
                                        ("@route", DistributionNames.Route(serverKey)),
                                        ("@service", DistributionNames.Service(serverKey)),
                                        ("@address", details.Address));
                }

                using (var master = SqlCommands.Open(SqlCommands.Master(ConnectionString)))
                {
                    // The login and its user must exist before the certificate, because the
                    // certificate is created with AUTHORIZATION to that user.
                    SqlCommands.Execute(master, CreateLogin,
                                        ("@login", DistributionNames.Login(serverKey)),
                                        ("@password", NewPassword()),
                                        ("@endpoint", DistributionNames.EndpointName));
                    // CONVERT style 1 writes the bytes as a 0x-prefixed hex literal, which FROM
                    // BINARY needs.
                    SqlCommands.Execute(master, CreateRemoteCertificate,
                                        ("@certificate", DistributionNames.Certificate(serverKey)),
                                        ("@login", DistributionNames.Login(serverKey)),
                                        ("@binary", details.Certificate));
                }

                Notify("Successfully configured!");
            });
        }

        /// <summary>
        /// A strong password that nobody types: the master key and the certificate logins are
        /// used by the server only.
        /// </summary>
        private static string NewPassword() => "Sr#" + Guid.NewGuid().ToString("N") + "a9";
    }
}
