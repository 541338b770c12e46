using System.Linq;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.UI;
using Xunit;

namespace ZenteRix.Tests.P075
{
    public class DataDistributionManagerTests
    {
        /// <summary>
        /// A connection's identifier is its server, a backslash and its database name, as the first
        /// test shows.
        /// </summary>
        private static DatabaseConnection Connection(string server) =>
            new DatabaseConnection(server, "SqlRace", string.Empty, SecurityMode.WindowsAuthentication, null, null,
                                   "ServiceBrokerEndPoint", "4022", "60", false, false);

        [Fact]
        public void BindingMarksRequesterAndMasterAndControllersAreAllocatedOncePerConnection()
        {
            var manager = new DataDistributionManager();
            var local = Connection("LOCALHOST");
            var remote = Connection("REMOTE\\INST");

            manager.SetDataDistributionBinding(local, remote);
            // Binding the same pair twice still leaves one entry per connection.
            manager.SetDataDistributionBinding(local, remote);

            Assert.Equal(new[] { "LOCALHOST\\SqlRace", "REMOTE\\INST\\SqlRace" }, manager.SqlRaceConnections.Select(c => c.Identifier));
            Assert.True(local.RequesterDataBase);
            Assert.True(remote.MasterDataBase);

            // Controllers are shared per connection string: the same string gives the same
            // instance and another server gives a new one.
            var first = manager.AllocateController("server=LOCALHOST;Initial Catalog=SqlRace;");
            Assert.Same(first, manager.AllocateController("server=LOCALHOST;Initial Catalog=SqlRace;"));
            Assert.NotSame(first, manager.AllocateController("server=REMOTE\\INST;Initial Catalog=SqlRace;"));
        }
    }
}
