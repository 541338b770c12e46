/*
 * Mutable record of how one named item takes part in a query. It flags whether the item serves
 * sorting, filtering or laps, or is a session data item, and holds its column, sort order, join
 * text and ORDER BY text.
 */
namespace PRIDETIX.SqlRace.Domain.Query
{
    internal class QueryParameterRequirement
    {
        public QueryParameterRequirement(string name)
        {
            this.Name = name;
        }

        public string Name { get; set; }

        public bool IsForSort { get; set; }

        public bool IsForFilter { get; set; }

        public bool IsSessionDataItem { get; set; }

        public string ColumnName { get; set; }

        public SortOrder Order { get; set; }

        public string Join { get; set; }

        public string OrderByText { get; set; }

        public bool IsForLap { get; set; }

        public override string ToString() => 
            $"Name: {this.Name}, IsForSort: {this.IsForSort}, IsForFilter: {this.IsForFilter}, IsSessionDataItem: {IsSessionDataItem}, IsForLap: {this.IsForLap}";

    }
}
