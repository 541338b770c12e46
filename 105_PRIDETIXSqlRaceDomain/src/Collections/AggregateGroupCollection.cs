/*
 * Merges application groups from several deferred sources. AddList only stores each source
 * function. Every read of ApplicationGroups invokes all stored functions in the order they were
 * added, concatenates their results and passes the combined sequence to
 * GroupMerger.MergeApplicationGroups.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    internal class AggregateGroupCollection
    {
        private readonly List<System.Func<IEnumerable<ApplicationGroup>>> allGroupFuncs;

        public AggregateGroupCollection()
        {
            this.allGroupFuncs = new List<System.Func<IEnumerable<ApplicationGroup>>>();
        }

        public List<ApplicationGroup> ApplicationGroups
        {
            get
            {
                IEnumerable<ApplicationGroup> mergedGroups = new List<ApplicationGroup>();

                foreach (System.Func<IEnumerable<ApplicationGroup>> getGroups in this.allGroupFuncs)
                {
                    // Every read calls each function again. ToList forces that source to be
                    // enumerated here, rather than later when the concatenation is consumed by the
                    // merger.
                    var groupList = getGroups.Invoke().ToList();
                    mergedGroups = mergedGroups.Concat(groupList);
                }

                return GroupMerger.MergeApplicationGroups(mergedGroups);
            }
        }

        public void AddList(System.Func<IEnumerable<ApplicationGroup>> getGroups)
        {
            this.allGroupFuncs.Add(getGroups);
        }
    }
}
