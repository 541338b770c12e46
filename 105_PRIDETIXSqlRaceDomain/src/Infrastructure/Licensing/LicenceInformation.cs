/*
 * Pairs a team name with raw licence bytes, both set only by the constructor and read-only outside
 * the class.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Licensing
{
    internal class LicenceInformation
    {
        public LicenceInformation(string activeTeam, byte[] licenceData)
        {
            ActiveTeam = activeTeam;
            LicenceData = licenceData;
        }

        public string ActiveTeam { get; private set; }
        public byte[] LicenceData { get; private set; }
    }
}
