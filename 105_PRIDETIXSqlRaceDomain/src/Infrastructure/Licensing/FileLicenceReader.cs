/*
 * Reads licence details from the current user's registry: a team name, and the path of a licence
 * file whose whole contents are returned as bytes.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Licensing
{
    internal class FileLicenceReader : ILicenceReader
    {
        private byte[] GetEncryptedLicence(string path)
        {
            // A null or empty path yields null instead of opening a file.
            if (!String.IsNullOrEmpty(path))
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    using (var binaryReader = new BinaryReader(fs))
                    {
                        var buffer = new byte[fs.Length];
                        binaryReader.Read(buffer, 0, buffer.Length);

                        return buffer;
                    }
                }
            }

            return null;
        }

        public LicenceInformation GetLicence()
        {
            // If the key is missing the method returns null. If only the Licence value is missing,
            // the result still carries the team, with null licence bytes.
            using (RegistryKey key = Registry.CurrentUser?.OpenSubKey("SOFTWARE\\DorroTor Electronic Systems\\Licencing"))
            {
                if (key != null)
                {
                    object licenceValue = key.GetValue("Licence");
                    object teamValue = key.GetValue("Team");

                    byte[] licence = null;
                    if (licenceValue != null)
                    {
                        string licencePath = licenceValue.ToString();
                        licence = GetEncryptedLicence(licencePath);
                    }

                    // Team is null when that registry value is absent.
                    return new LicenceInformation(teamValue != null ? teamValue.ToString() : null, licence);
                }
            }

            return null;
        }
    }
}
