using System;
using System.IO;
using PRIDETIX.OCS.Atlas.Recording.SqlRace.Domain.Session;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P041
{
    public class AssociatesTests
    {
        [Fact]
        public void NextAssociateVersionFollowsTheHighestOfTwoAssociates()
        {
            var folder = Directory.CreateTempSubdirectory("p041-").FullName;
            Core.Initialize();
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "assoc.ssndb")};Pooling=False";
            var manager = SessionManager.CreateSessionManager();
            var parentKey = SessionKey.NewKey();
            using (manager.CreateSession(connection, parentKey, "Parent", new DateTime(2024, 5, 1), "Session"))
            {
            }

            foreach (var version in new[] { "002", "007" })
            {
                using var child = manager.CreateSession(connection, SessionKey.NewKey(), "Child " + version, new DateTime(2024, 5, 1), "Associate");
                child.Session.Items.Add(new SessionDataItem("Version", version));
                child.Session.AssociateWithParent(parentKey);
            }

            Assert.Equal("008", Associates.GetNextAssociateSessionVersion((Guid)parentKey, connection, "Associate", "Version"));
        }
    }
}
