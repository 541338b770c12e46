/*
 * Holds deferred sources of parameters in a ListAggregator that removes duplicates with a
 * ParameterEqualityComparer. Parameters exposes the deduplicated result, and AddList passes each
 * source function straight to the aggregator.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    internal sealed class AggregateParameterCollectionV2
    {
        private readonly ListAggregator<ParameterBase> parameters = new ListAggregator<ParameterBase>(new ParameterEqualityComparer());

        public List<ParameterBase> Parameters
        {
            get
            {
                return this.parameters.UniqueElements;
            }
        }

        public void AddList(System.Func<IEnumerable<ParameterBase>> childList)
        {
            this.parameters.AddList(childList);
        }
    }
}
