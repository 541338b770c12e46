/*
 * Conversion holding a formula string and an inverse string, tagged with its type in ToString.
 */
namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal class VirtualConversion : Conversion
    {
        internal string Formula { get; set; }
        internal string Inverse { get; set; }

        public override string ToString()
        {
            return string.Format("VirtualConversion: {0}", base.ToString());
        }
    }
}
