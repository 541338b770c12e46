/*
 * Result of resolving a PGV: the PgvInfo it concerns, which is fixed at construction, and a
 * configuration-set status that stays writable afterward.
 */
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal class PgvResolutionDetails : IResolutionDetails
    {
        public PgvResolutionDetails(PgvInfo pgvInfo, PgvConfigurationSetStatus status)
        {
            PgvInfo = pgvInfo;
            Status = status;
        }

        public PgvInfo PgvInfo { get; private set; }
        public PgvConfigurationSetStatus Status { get; set; }

        public override string ToString()
        {
            return $"Pgv: {PgvInfo}, Status: {Status}";
        }
    }
}
