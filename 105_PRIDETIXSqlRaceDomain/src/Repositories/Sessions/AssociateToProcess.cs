/*
 * Pairs a file session summary with a flag recording whether it has been processed; both stay
 * settable after construction.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    internal class AssociateToProcess
    {
        public AssociateToProcess(FileSessionSummary associate, bool processed)
        {
            AssociateSummary = associate;
            Processed = processed;
        }

        public FileSessionSummary AssociateSummary { get; set; }
        public bool Processed { get; set; }
    }
}
