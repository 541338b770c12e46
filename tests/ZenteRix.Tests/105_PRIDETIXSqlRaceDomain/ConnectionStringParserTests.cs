using System;
using PRIDETIX.SqlRace.Domain;
using Xunit;

namespace ZenteRix.Tests.P105
{
    /// <summary>
    /// Each form of connection string that the parser tells apart, and the one it refuses.
    /// </summary>
    public class ConnectionStringParserTests
    {
        private const string Sqlite = "DbEngine=SQLite;Data Source=/tmp/a.ssndb;Pooling=False";

        [Fact]
        public void EachFormIsParsedIntoItsConnectionKind()
        {
            var transient = Assert.IsType<TransientConnectionInformation>(ConnectionStringParser.GetConnectionInformation("Transient:" + Sqlite));
            Assert.Equal(Sqlite, transient.ConnectionString);

            var sqlServer = Assert.IsType<DatabaseConnectionInformation>(ConnectionStringParser.GetConnectionInformation("SqlServer:server=db;User ID=u;Password=p;"));
            Assert.Equal("server=db;User ID=u;Password=p;", sqlServer.ConnectionString);

            var remote = Assert.IsType<RemoteConnectionInformation>(
                ConnectionStringParser.GetConnectionInformation(ConnectionStringParser.BuildRemoteConnectionString("127.0.0.1", 7300, Sqlite)));
            Assert.Equal(("127.0.0.1", 7300), (remote.RemoteIpAddress, remote.PortNumber));
            Assert.IsType<DatabaseConnectionInformation>(ConnectionStringParser.GetLocalConnectionInformation(ConnectionStringParser.BuildRemoteConnectionString("127.0.0.1", 7300, Sqlite)));

            Assert.Equal(Sqlite, Assert.IsType<DatabaseConnectionInformation>(ConnectionStringParser.GetConnectionInformation(Sqlite)).ConnectionString);
            Assert.False(ConnectionStringParser.GetPooling("server=db;Trusted_Connection=True;Pooling=False;"));
            Assert.True(ConnectionStringParser.GetPooling("server=db;Trusted_Connection=True;"));
        }

        [Fact]
        public void PlainSqlServerStringWithSqlLoginIsRefused()
        {
            Assert.Throws<ArgumentException>(() => ConnectionStringParser.GetConnectionInformation("server=db;Initial Catalog=x;User ID=u;Password=p;"));
        }
    }
}
