/*
 * Holds ordered name/value pairs from parse-tree traversal, which FdlCSharpConverter groups into
 * functions and arguments.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters.FDLLanguageConverter
{
    internal sealed class CSharpContext
    {
        public CSharpContext()
        {
            Metadata = new List<KeyValuePair<string, string>>();
        }

        public List<KeyValuePair<string, string>> Metadata { get; private set; }
    }
}
