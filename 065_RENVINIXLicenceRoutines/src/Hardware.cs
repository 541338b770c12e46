/*
 * Builds a machine fingerprint from WMI. Each Get*Id method reads properties of one hardware class
 * through GetFromWmi, which returns the first instance's value or null. GetId joins the CPU,
 * baseboard, MAC and disk strings in that fixed order, hashes the ASCII bytes with MD5 and formats
 * the 16-byte digest as dash-grouped uppercase hex. Changing any queried class, property or the
 * order of parts gives a different Id for the same machine.
 */
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace RENVINIX.LicenceRoutines
{
    public class Hardware
    {
        /// <summary>
        /// Returns the first non-empty value in the order UniqueId, ProcessorId, Name,
        /// Manufacturer, else MaxClockSpeed, which may itself be null. If UniqueId is empty but
        /// ProcessorId is set, the result is the ProcessorId.
        /// </summary>
        internal string GetCpuId()
        {
            //Uses first CPU identifier available in order of preference
            //Don't get all identifiers, as very time consuming

            string result = "";

            result = GetFromWmi("Win32_Processor", "UniqueId");
            if (!string.IsNullOrEmpty(result)) return result;

            result = GetFromWmi("Win32_Processor", "ProcessorId");
            if (!string.IsNullOrEmpty(result)) return result;

            result = GetFromWmi("Win32_Processor", "Name");
            if (!string.IsNullOrEmpty(result)) return result;

            result = GetFromWmi("Win32_Processor", "Manufacturer");
            if (!string.IsNullOrEmpty(result)) return result;

            //No usable unique ID, return processor speed

            return GetFromWmi("Win32_Processor", "MaxClockSpeed");
        }

        /// <summary>
        /// Reads four properties of the first disk WMI lists. A null from GetFromWmi appends
        /// nothing, so a missing property shortens the string instead of failing.
        /// </summary>
        internal string GetDiskId()
        {
            //Seemed to be the fastest at getting 
            //a unique number from local disk drives

            var id = new StringBuilder();

            id.Append(GetFromWmi("Win32_DiskDrive", "Model"));
            id.Append(GetFromWmi("Win32_DiskDrive", "Manufacturer"));
            id.Append(GetFromWmi("Win32_DiskDrive", "Signature"));
            id.Append(GetFromWmi("Win32_DiskDrive", "TotalHeads"));

            return id.ToString();
        }

        internal string GetBaseId()
        {
            //Get base board id, serial number

            var id = new StringBuilder();

            id.Append(GetFromWmi("Win32_BaseBoard", "Model"));
            id.Append(GetFromWmi("Win32_BaseBoard", "Manufacturer"));
            id.Append(GetFromWmi("Win32_BaseBoard", "Name"));
            id.Append(GetFromWmi("Win32_BaseBoard", "SerialNumber"));

            return id.ToString();
        }

        /// <summary>
        /// GetFromWmi yields null when no IP-enabled adapter is found or the read fails, and NoMac
        /// is used then. An empty string passes through unchanged.
        /// </summary>
        internal string GetMacId()
        {
            //Get Mac adapter number
            return GetFromWmi("Win32_NetworkAdapterConfiguration where IPEnabled = True",
                              "MACAddress") ?? "NoMac";
        }

        internal string GetId()
        {
            var Id = new StringBuilder();

            Id.Append(GetCpuId());
            Id.Append(GetBaseId());
            Id.Append(GetMacId());
            Id.Append(GetDiskId());

            return GetHash(Id.ToString());
        }

        /// <summary>
        /// Returns the grouped hex text of the MD5 digest, so equal input strings always give equal
        /// Ids.
        /// </summary>
        private static string GetHash(string s)
        {
            //Hash using MD5
            var Md5 = new MD5CryptoServiceProvider();

            // ASCIIEncoding turns every non-ASCII character into '?', so values that differ only
            // in such characters hash the same.
            Encoding enc = new ASCIIEncoding();
            byte[] Data = enc.GetBytes(s);

            return GetHexString(Md5.ComputeHash(Data));
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits, high nibble first, with a dash after every
        /// second byte except the last. Bytes 0x1F, 0xA0, 0x05 give 1FA0-05, and a 16-byte digest
        /// gives eight groups of four.
        /// </summary>
        private static string GetHexString(byte[] bt)
        {
            //Take each byte and get the hex code associated with it
            //This will result in XXXX-XXXX-XXXX

            string S = string.Empty;

            int length = bt.Length;

            for (int i = 0; i <= length - 1; i++)
            {
                byte b = bt[i];
                int n1 = b & 15;
                int n2 = (b >> 4) & 15;

                // Adding 0x41 maps nibble values 10 to 15 onto the letters A to F.
                if (n2 > 9)
                {
                    S += ((char)(n2 - 10 + 0x41)).ToString();
                }
                else
                {
                    S += n2.ToString();
                }

                if (n1 > 9)
                {
                    S += ((char)(n1 - 10 + 0x41)).ToString();
                }
                else
                {
                    S += n1.ToString();
                }
                // The length check keeps a trailing dash off an even-length array.
                if (i + 1 != length && (i + 1) % 2 == 0)
                {
                    S += "-";
                }
            }
            return S;
        }

        /// <summary>
        /// The query is built by concatenation, so key may carry a where clause, as GetMacId does.
        /// Only the first instance is read. An empty result or a null property throws inside the
        /// try, and the catch returns null.
        /// </summary>
        private static string GetFromWmi(string key, string parameter)
        {
            // parameter is the WMI property returned
            var moQuerySearch = new ManagementObjectSearcher("Select " + parameter + " from " + key);
            var moReturnCollection = moQuerySearch.Get();
            try
            {
                var moEnumerator = moReturnCollection.GetEnumerator();
                moEnumerator.MoveNext();
                return (moEnumerator.Current)[parameter].ToString();
            }
            catch
            {
                return null;
            }
        }
    }
}
