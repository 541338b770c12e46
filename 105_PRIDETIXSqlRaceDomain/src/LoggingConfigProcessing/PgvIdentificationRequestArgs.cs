/*
 * Immutable payload pairing a recorder name with raw PGV bytes. The array reference is stored as
 * given.
 */
namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal sealed class PgvIdentificationRequestArgs
    {
        public PgvIdentificationRequestArgs(string recorderName, byte[] pgvData)
        {
            RecorderName = recorderName;
            PgvData = pgvData;
        }

        public string RecorderName { get; private set; }
        public byte[] PgvData { get; private set; }
    }
}
