/*
 * Gathers functions that yield conversions into a ListAggregator that removes duplicates with a
 * ConversionComparer. Conversions reads back the aggregator's unique elements, and AddList hands
 * each function straight to the aggregator.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    internal class AggregateConversionCollection
    {
        private readonly ListAggregator<ConversionBase> conversionLists;

        public AggregateConversionCollection()
        {
            this.conversionLists = new ListAggregator<ConversionBase>(new ConversionComparer());
        }

        public List<ConversionBase> Conversions
        {
            get { return this.conversionLists.UniqueElements; }
        }

        public void AddList(System.Func<IEnumerable<ConversionBase>> conversions)
        {
            conversionLists.AddList(conversions);
        }
    }
}
