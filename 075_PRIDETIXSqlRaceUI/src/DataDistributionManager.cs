using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRaceDistribution.Messaging;

namespace PRIDETIX.SqlRace.UI
{
    /// <summary>
    /// Keeps the data distribution state of the SQL Race connections: the connections with their
    /// distribution binding (a local requester database bound to a remote master database) and one
    /// distribution controller per connection string.
    /// </summary>
    public class DataDistributionManager
    {
        private readonly List<StructDistributionController> controllers = new List<StructDistributionController>();
        private readonly List<DatabaseConnection> sqlRaceConnections = new List<DatabaseConnection>();

        /// <summary>
        /// For handlers of a database's distribution information (HandshakeManager subscribes).
        /// Nothing in this tree reads that information yet, so the manager does not raise it.
        /// </summary>
        public event EventHandler<DataDistributionInformationEventArgs> DistributionInformationUpdate;

        /// <summary>
        /// The connections whose binding this manager holds, in the order they were bound.
        /// </summary>
        public IEnumerable<DatabaseConnection> SqlRaceConnections => sqlRaceConnections;

        /// <summary>
        /// The controller for the connection string: allocated on first request, the same one
        /// after that.
        /// </summary>
        public DistributionController AllocateController(string connection)
        {
            var allocated = controllers.FirstOrDefault(c => c.Connection == connection);
            if (allocated.Controller != null)
            {
                return allocated.Controller;
            }

            var controller = new DistributionController(connection);
            controllers.Add(new StructDistributionController { Connection = connection, Controller = controller });
            return controller;
        }

        /// <summary>
        /// Stores the binding: the local database requests data from the remote (master)
        /// database. Each connection is held once, by identifier.
        /// </summary>
        public void SetDataDistributionBinding(DatabaseConnection local, DatabaseConnection remote)
        {
            local.RequesterDataBase = true;
            remote.MasterDataBase = true;

            foreach (var connection in new[] { local, remote })
            {
                if (sqlRaceConnections.All(c => c.Identifier != connection.Identifier))
                {
                    sqlRaceConnections.Add(connection);
                }
            }
        }
    }

    /// <summary>
    /// Groups the state of one distribution. As a struct, a copy taken from a collection holds its
    /// own field values, and changing it leaves the stored entry unchanged.
    /// </summary>
    public struct StructDataDistribution
    {
        public Guid                     Key;
        public string                   FromConnection;
        public string                   ToConnection;
        public string                   ServerName;
        public Guid                     DialogueId;
        public BackgroundWorker         Worker;
        public DistributionType         Type;
        public DistributionController   LocalController;
        public DistributionController   RemoteController;
        public Session                  LocalSession;
        public Session                  RemoteSession;
    }

    /// <summary>
    /// Pairs a connection string with the controller allocated for it.
    /// </summary>
    public struct StructDistributionController
    {
        public string                   Connection;
        public DistributionController   Controller;
    }
}
