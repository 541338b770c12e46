using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using RENVINIX.LicenceRoutines.Licence;

namespace ZenteRix.Api.Licensing
{
    /// <summary>
    /// <see cref="ILicenceService"/> over the licence file that the licence manager writes (RENVINIX.LicenceRoutines),
    /// with the team chosen in the user's licencing settings. With no licence file, a licence for another
    /// machine or no team chosen, every option is refused.
    /// </summary>
    public sealed class LicenceService : ILicenceService
    {
        private const string TeamValueName = "Team";

        private readonly License licence;

        public LicenceService()
            : this(License.LicenceFile)
        {
        }

        public LicenceService(string licenceFile)
        {
            licence = ReadLicence(licenceFile);
        }

        public string LicenceOwnerName => licence?.ActiveTeam ?? string.Empty;

        public bool ValidateLicenceOption(string licenceOption)
        {
            return licence != null && licence.ValidateOption(licenceOption);
        }

        public IList<IConsortium> GetLicenceConsortiums()
        {
            return licence == null
                ? new List<IConsortium>()
                : licence.GetPrograms().SelectMany(p => p.GetConsortiums()).Select(c => (IConsortium)new LicencedConsortium(c)).ToList();
        }

        private static License ReadLicence(string licenceFile)
        {
            if (string.IsNullOrEmpty(licenceFile) || !File.Exists(licenceFile))
            {
                return null;
            }

            License read;
            try
            {
                read = new License(licenceFile);
            }
            catch (InvalidDataException)
            {
                return null;
            }
            catch (PlatformNotSupportedException)
            {
                // The machine id cannot be read here, so the licence cannot be matched to this machine.
                return null;
            }

            read.ActiveTeam = ReadActiveTeam();
            return read;
        }

        private static string ReadActiveTeam()
        {
            if (!OperatingSystem.IsWindows())
            {
                return null;
            }

            using (var key = Registry.CurrentUser.OpenSubKey(string.Format("SOFTWARE\\{0}\\Licencing", License.RegistryLocation)))
            {
                return (string)key?.GetValue(TeamValueName);
            }
        }
    }
}
