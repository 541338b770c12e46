/*
 * Immutable pairing of an item name with a sort direction; both are set once in the constructor
 * and only read afterwards.
 */
namespace PRIDETIX.SqlRace.Domain.Query
{
    public class SortCriterion
    {
        public SortCriterion(string itemName, SortOrder sortOrder)
        {
            Item = itemName;
            Order = sortOrder;
        }
 
        public string Item { get; private set; }

        public SortOrder Order { get; private set; }

        public override string ToString() => $"Item: {Item}, Order: {Order}";
    }
}
