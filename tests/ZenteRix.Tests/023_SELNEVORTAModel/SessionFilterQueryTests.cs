using SELNEVO.RTA.Model.Filters;
using SELNEVO.RTA.Model.Index;
using Xunit;

namespace ZenteRix.Tests.P023
{
    public class SessionFilterQueryTests
    {
        [Fact]
        public void Parse_ThenToQuery_RoundTripsTheFilter()
        {
            const string query = "{\"$or\":[{\"state\":{\"$in\":[\"live\",\"stopped\"]}},{\"quality\":{\"$gte\":0.5},\"identifier\":{\"$not\":{\"$startsWith\":\"Test\"}}}]}";

            // Keys of one object are ANDed, and ToQuery writes an AND of distinct properties that way.
            var filter = SessionFilterQuery.Parse(query);

            // The second object of $or has two keys, so it parses to an All of two criteria and
            // not to a single Where.
            var expected = FilterCriterion.Any(
                FilterCriterion.Where("state", FilterCondition.In("live", "stopped")),
                FilterCriterion.All(
                    FilterCriterion.Where("quality", FilterCondition.GreaterThanOrEqualTo(0.5)),
                    FilterCriterion.Where("identifier", FilterCondition.Not(FilterCondition.StartsWith("Test")))));
            // ToQuery must give back the exact text that was parsed, so the query above is written
            // in the key order and spacing that ToQuery emits.
            Assert.Equal(expected, filter);
            Assert.Equal(query, filter.ToQuery());
        }
    }
}
