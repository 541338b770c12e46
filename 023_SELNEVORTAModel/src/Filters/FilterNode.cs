/*
 * Common base for filter tree nodes; Traverse enumerates a node and its descendants.
 */
using System.Collections.Generic;

namespace SELNEVO.RTA.Model.Filters
{
    public abstract class FilterNode
    {
        public abstract IEnumerable<FilterNode> Traverse();
    }
}
