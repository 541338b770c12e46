/*
 * Pairs a DataTable column name with a type name string that is resolved through Type.GetType.
 */
namespace PRIDETIX.SqlRace.Domain.Extensions
{
    public struct ColumnNameType
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
