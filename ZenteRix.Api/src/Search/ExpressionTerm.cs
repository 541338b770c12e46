using System.Collections.Generic;

namespace ZenteRix.Api.Search
{
    /// <summary>
    /// A condition of a query: the session property of the name holds one of the values.
    /// </summary>
    public class ExpressionTerm
    {
        public string Name { get; set; }

        public List<object> Values { get; set; }
    }
}
