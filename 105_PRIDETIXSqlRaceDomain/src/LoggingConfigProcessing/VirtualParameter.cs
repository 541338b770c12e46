/*
 * A MeasParameter that additionally carries a VirtualFunction.
 */
namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal class VirtualParameter : MeasParameter
    {
        internal VirtualFunction Function { get; set; }
    }
}
