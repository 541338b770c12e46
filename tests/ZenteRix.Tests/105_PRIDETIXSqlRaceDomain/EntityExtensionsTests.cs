using System.Linq;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Repositories.Extensions;
using Xunit;

namespace ZenteRix.Tests.P105
{
    /// <summary>
    /// The group mappings written for an application group hold every parameter group under its
    /// parent, also where a group name and its parent's name run together as another pair does.
    /// </summary>
    public class EntityExtensionsTests
    {
        [Fact]
        public void EveryGroupUnderItsParentIsMapped()
        {
            var one = new ParameterGroup("1");
            one.InternalSubGroups.Add(new ParameterGroup("11"));
            var eleven = new ParameterGroup("11");
            eleven.InternalSubGroups.Add(new ParameterGroup("1"));
            var application = new ApplicationGroup("Chassis", "Chassis");
            application.InternalParameterGroups.Add(one);
            application.InternalParameterGroups.Add(eleven);

            var mappings = application.ConstructGroupMappings();

            Assert.Equal(new[] { "11/1", "1/", "1/11", "11/" }, mappings.Select(m => m.ParameterGroup.Identifier + "/" + m.ParentName));
        }
    }
}
