using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Data
{
    /// <summary>
    /// A node of the group tree that function outputs are listed under; Identifier is the full
    /// path ("App_A_B"), Name the last part ("B").
    /// </summary>
    public class FunctionGroup
    {
        private readonly List<FunctionGroup> subGroups = new List<FunctionGroup>();

        public FunctionGroup(string identifier, string name)
        {
            Identifier = identifier;
            Name = name;
        }

        public string Identifier { get; }

        public string Name { get; }

        public IReadOnlyList<FunctionGroup> SubGroups => subGroups;

        /// <summary>
        /// Adds the group unless a sub group with the same identifier is already present.
        /// </summary>
        public void AddUniqueSubGroup(FunctionGroup group)
        {
            if (subGroups.All(x => x.Identifier != group.Identifier))
            {
                subGroups.Add(group);
            }
        }
    }
}
