/*
 * Holds a function expression string and a units string.
 */
namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal class VirtualFunction
    {
        internal string Function { get; set; }
        internal string Units { get; set; }
    }
}
