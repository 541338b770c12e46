/*
 * Header fields of a parsed PGV. Its text form shows the application, RDA support and schema, but
 * leaves out OwnerId.
 */
namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal class PgvHeader
    {
        internal ushort Schema { get; set; }
        internal bool RdaSupported { get; set; }
        internal App Application { get; set; }
        internal uint OwnerId { get; set; }

        public override string ToString()
        {
            return $"Application: {Application} RdaSupported: {RdaSupported}, Schema: {Schema}";
        }
    }
}
