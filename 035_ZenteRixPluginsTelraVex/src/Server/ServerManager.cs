/*
 * Keeps a single process-wide set of ServerConnection instances. Registrations with identical
 * settings share one instance, and its Connections field acts as a reference count. Register looks
 * up a key hashed from the settings and either increments the count on the existing instance or
 * creates and connects a new one. Deregister decrements the count and removes and disconnects the
 * instance at zero. All dictionary access happens under one static lock.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;

namespace ZenteRix.Plugins.TelraVex.Server
{
    internal sealed class ServerManager
    {
        private static readonly Lazy<ServerManager> Singleton = new Lazy<ServerManager>(() => new ServerManager());

        private static readonly object ServerLock = new object();
        private readonly IDictionary<int, ServerConnection> servers;

        private ILogger logger;

        public ILogger Logger
        {
            private get => logger;
            set
            {
                // Only an assignment made while logger is still null takes effect, and later ones
                // are ignored.
                if (logger == null)
                {
                    logger = value;
                }
            }
        }

        public static ServerManager Instance => Singleton.Value;

        private ServerManager()
        {
            servers = new Dictionary<int, ServerConnection>();
        }

        public ServerConnection Register(string natsUrl, string tlsCa, string tlsCert, string tlsKey, string credentials)
        {
            // The key hashes all five settings joined with '_'. It also becomes the connection's
            // ServerId, which callers pass back to Deregister.
            var hashCode = $"{natsUrl}_{tlsCa}_{tlsCert}_{tlsKey}_{credentials}".GetHashCode();
            ServerConnection connection;
            lock (ServerLock)
            {
                if (!servers.TryGetValue(hashCode, out connection))
                {
                    connection = new ServerConnection(Logger, hashCode, natsUrl, tlsCa, tlsCert, tlsKey, credentials);
                    servers[hashCode] = connection;
                    // Connect runs under the lock. A failed connect is only logged, so the
                    // instance stays registered without being Connected.
                    connection.Connect();
                }
                else
                {
                    connection.Connections++;
                }
            }
            return connection;
        }

        public ServerConnection Register(ISchedulerProvider schedulerProvider, string historicFolder)
        {
            // A null folder hashes the same as an empty one.
            var hashCode = (historicFolder ?? "").GetHashCode();
            ServerConnection connection;
            lock (ServerLock)
            {
                if (!servers.TryGetValue(hashCode, out connection))
                {
                    connection = new ServerConnection(Logger, hashCode, schedulerProvider, historicFolder);
                    servers[hashCode] = connection;
                    connection.Connect();
                }
                else
                {
                    connection.Connections++;
                }
            }
            return connection;
        }

        public void Deregister(int serverId)
        {
            lock (ServerLock)
            {
                // Unknown ids are ignored. At zero the entry is removed first and then
                // disconnected, so a later Register with the same settings creates a fresh
                // instance.
                if (servers.TryGetValue(serverId, out var connection))
                {
                    connection.Connections -= 1;
                    if (connection.Connections == 0)
                    {
                        servers.Remove(serverId);
                        connection.Disconnect();
                    }
                }
            }
        }
    }
}
