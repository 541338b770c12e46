/*
 * Holds a named, described node in a browser group tree and keeps its child groups unique by
 * identifier. Each Add records children in a sorted dictionary keyed by identifier, then rebuilds
 * the public Groups list from the dictionary's values, so Groups comes out in key order. Lookups
 * read the same dictionary, one level deep.
 */
using System.Collections.Generic;
using System.Linq;

using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;

namespace ZenteRix.Plugins.GroupedBrowser.Models
{
    public class BrowserGroup : IBrowserGroup
    {
        #region Fields

        /// <summary>
        /// Keyed by child identifier and read by both Add methods and GetGroupByIdentifier. Groups
        /// assigned straight to Groups are not in here, and the next Add replaces Groups with this
        /// dictionary's values.
        /// </summary>
        private readonly IDictionary<string, IBrowserGroup> groupsByIdentifier;

        #endregion

        #region Constructors

        protected BrowserGroup()
        {
            Groups = new List<IBrowserGroup>();
            groupsByIdentifier = new SortedDictionary<string, IBrowserGroup>();
        }

        public BrowserGroup([NotNull] string identifier,
                            [NotNull] string description) : this()
        {
            Description = description;
            Identifier = identifier;
        }

        #endregion

        #region IBrowserGroup Members

        [NotNull]
        public static BrowserGroup All { get; } =
            new BrowserGroup("695B0AB3-E81F-42EF-8227-409B256A3C9C", string.Empty);

        public string Description { get; protected set; }

        public IList<IBrowserGroup> Groups { get; protected set; }

        public string Identifier { get; protected set; }

        /// <summary>
        /// A child whose identifier is already present is ignored, so the first group added under
        /// an identifier wins.
        /// </summary>
        public virtual void Add([NotNull] IBrowserGroup group)
        {
            if (groupsByIdentifier.ContainsKey(group.Identifier))
            {
                return;
            }

            groupsByIdentifier.Add(group.Identifier, group);
            Groups = groupsByIdentifier.Values.ToList();
        }

        /// <summary>
        /// Repeats within the input are skipped after their first occurrence, and Groups is rebuilt
        /// once, after the loop.
        /// </summary>
        public virtual void Add([NotNull] IEnumerable<IBrowserGroup> groups)
        {
            foreach (IBrowserGroup browserGroup in groups)
            {
                if (groupsByIdentifier.ContainsKey(browserGroup.Identifier))
                {
                    continue;
                }

                groupsByIdentifier.Add(browserGroup.Identifier, browserGroup);
            }

            Groups = groupsByIdentifier.Values.ToList();
        }

        /// <summary>
        /// Returns this group on its own identifier, else a direct child, else null; grandchildren
        /// are not searched.
        /// </summary>
        public virtual IBrowserGroup GetGroupByIdentifier([NotNull] string identifier)
        {
            if (Identifier == identifier)
            {
                return this;
            }

            IBrowserGroup result;

            return groupsByIdentifier.TryGetValue(identifier, out result) ? result : null;
        }

        #endregion
    }
}
