using System;
using System.IO;
using PRIDETIX.SqlRace.Domain.Infrastructure.Licensing;
using RENVINIX.LicenceRoutines.Licence;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Decides whether this installation may write channel data: only when the licence reader
    /// finds a licence that the licence routines validate for this machine and program.
    /// </summary>
    internal static class LicenceUtilities
    {
        public static bool IsLicencedToWrite()
        {
            return IsLicencedToWrite(new FileLicenceReader());
        }

        /// <summary>
        /// False when the reader finds no licence (no licence entry, no licence data, or no
        /// registry on this platform), or licence data that the licence routines cannot read.
        /// </summary>
        internal static bool IsLicencedToWrite(ILicenceReader licenceReader)
        {
            LicenceInformation information;
            try
            {
                information = licenceReader.GetLicence();
            }
            catch (PlatformNotSupportedException)
            {
                return false;
            }

            if (information?.LicenceData == null || information.LicenceData.Length == 0)
            {
                return false;
            }

            License licence;
            try
            {
                licence = new License(information.LicenceData);
            }
            catch (InvalidDataException)
            {
                return false;
            }

            licence.ActiveTeam = information.ActiveTeam;
            return IsLicencedToWrite(licence);
        }

        /// <summary>
        /// True only when the licence validates the licensed program (Core.LicenceProgramName) on this machine.
        /// </summary>
        internal static bool IsLicencedToWrite(License licence)
        {
            return licence.ValidateProgram(Core.LicenceProgramName);
        }
    }
}
