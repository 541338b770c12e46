/*
 * Gathers parameter lists into one aggregate that compares parameters with
 * ParameterEqualityComparer. AddList feeds it. Items yields the aggregate's unique elements,
 * wrapping each Parameter in a CombinedParameter that holds this collection. CollateChannels joins
 * the channels of every matching Parameter across all elements.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    /// <summary>
    /// Manages the heirarchy of parameter instances
    /// </summary>
    internal class AggregateParameterCollection
    {
        private readonly AggregateLists<ParameterBase> parameters = new AggregateLists<ParameterBase>(new ParameterEqualityComparer());

        /// <summary>
        /// Returns all the unique parameters in the aggregated heirarchy
        /// </summary>
        public IEnumerable<ParameterBase> Items
        {
            get
            {
                foreach (var parameter in parameters.UniqueElements)
                {
                    if (parameter is Parameter)
                    {
                        // Each read of Items builds new wrappers, so wrapper identity differs
                        // between enumerations.
                        yield return new CombinedParameter((Parameter) parameter, this);
                    }
                    else
                    {
                        yield return parameter;
                    }
                }
            }
        }

        internal IEnumerable<Channel> CollateChannels(string parameterId)
        {
            var channels = new List<Channel>().AsEnumerable();
            // Searching AllElements rather than UniqueElements lets same-identifier parameters
            // from different lists each add their channels.
            var readOnlyCollections = parameters
                                        .AllElements
                                        .Where(x => x is Parameter)
                                        .Where(item => item.Identifier == parameterId)
                                        .Select(item => ((Parameter) item).Channels.Cast<Channel>());

            foreach (var readOnlyCollection in readOnlyCollections)
            {
                // Concat chains lazily, so channels are not copied here. With no match the result
                // is an empty sequence, not null.
                channels = channels.Concat(readOnlyCollection);
            }

            return channels;
        }

        internal void AddList(IEnumerable<ParameterBase> childList)
        {
            parameters.AddList(childList);
        }
    }
}
