using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Client.Platform.Data.Parameters
{
    /// <summary>
    /// <see cref="IParameterGroup"/> over a SQL Race parameter group (an application group at the top).
    /// </summary>
    public sealed class SqlRaceParameterGroup : IParameterGroup
    {
        private readonly ParameterGroup group;

        public SqlRaceParameterGroup(ParameterGroup group)
        {
            this.group = group;
        }

        public string Identifier => group.Identifier;

        /// <summary>
        /// Null for any group that is not an application group, which is the case for every sub
        /// group.
        /// </summary>
        public int? ApplicationGroupId => (int?)(group as ApplicationGroup)?.ApplicationId;

        public string Description => group.Description;

        public bool IsExpanded { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// Sub groups are wrapped anew on each read, so IsExpanded and IsSelected set on a returned
        /// group are gone at the next read.
        /// </summary>
        public IEnumerable<IParameterGroup> ParameterGroups => group.SubGroups.Select(g => new SqlRaceParameterGroup(g)).ToList();
    }
}
