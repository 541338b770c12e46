/*
 * Holds one SQL parameter as a name and a string value; the name is fixed at construction, but the
 * value can be reassigned.
 */
namespace PRIDETIX.SqlRace.Domain.Query
{
    internal class QueryParameterInfo
    {
        public QueryParameterInfo(string parameterIdentifier, string value)
        {
            this.Name = parameterIdentifier;
            this.Value = value;
        }
 
        public string Name { get; private set; }

        public string Value { get; set; }

        public override string ToString() => $"Name: {this.Name}, Value: {this.Value}";
    }
}
