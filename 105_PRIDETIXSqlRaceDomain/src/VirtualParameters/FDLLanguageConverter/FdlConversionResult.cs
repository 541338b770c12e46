/*
 * Carries the converted C# code and, for each called function, its argument names in order.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters.FDLLanguageConverter
{
    internal sealed class FdlConversionResult
    {
        public string code { get; set; }

        public List<KeyValuePair<string, List<string>>> metadata { get; set; }
    }
}
