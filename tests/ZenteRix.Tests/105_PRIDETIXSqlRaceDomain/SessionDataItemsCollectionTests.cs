using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    /// <summary>
    /// Replacing a SQLite session's data items changes both the list and the store.
    /// </summary>
    public class SessionDataItemsCollectionTests
    {
        [Fact]
        public void ReplaceSwapsTheItemsInTheListAndInTheStore()
        {
            var folder = Directory.CreateTempSubdirectory("p105-items-").FullName;
            Core.Initialize();
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "items.ssndb")};Pooling=False";
            var manager = SessionManager.CreateSessionManager();
            var key = SessionKey.NewKey();
            using (var clientSession = manager.CreateSession(connection, key, "Items", new DateTime(2024, 5, 1), "Session"))
            {
                var items = clientSession.Session.Items;
                items.Add(new SessionDataItem("Driver", "A"));

                items.Replace(new List<SessionDataItem> { new SessionDataItem("Driver", "B") });

                Assert.Equal("B", Assert.Single(items).Value);
            }

            using var loaded = manager.Load(key, connection);
            Assert.Equal("B", Assert.Single(loaded.Session.Items).Value);
        }
    }
}
