/*
 * Immutable pair of a PGV's unit type and application name, both set at construction.
 */
namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal class PgvDetails
    {
        public PgvDetails(string unit, string appName)
        {
            Unit = unit;
            AppName = appName;
        }

        public string Unit { get; private set; }
        public string AppName { get; private set; }
    }
}
