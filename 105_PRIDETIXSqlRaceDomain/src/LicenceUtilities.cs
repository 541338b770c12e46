using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.Licensing;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Decides whether this installation may write channel data: only when the licence reader
    /// finds a licence.
    /// </summary>
    internal static class LicenceUtilities
    {
        public static bool IsLicencedToWrite()
        {
            return IsLicencedToWrite(new FileLicenceReader());
        }

        /// <summary>
        /// False when the reader finds no licence (no licence entry, no licence data, or no
        /// registry on this platform).
        /// </summary>
        internal static bool IsLicencedToWrite(ILicenceReader licenceReader)
        {
            LicenceInformation licence;
            try
            {
                licence = licenceReader.GetLicence();
            }
            catch (PlatformNotSupportedException)
            {
                return false;
            }

            return licence?.LicenceData != null && licence.LicenceData.Length > 0;
        }
    }
}
