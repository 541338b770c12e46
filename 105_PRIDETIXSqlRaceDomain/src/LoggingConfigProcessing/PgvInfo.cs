/*
 * Identifies a PGV by version and application id. It derives a numeric id and a hex text key from
 * these two values, and also carries descriptive fields and settable file, unlock-list and
 * requester fields.
 */
namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal sealed class PgvInfo
    {
        /// <summary>
        /// Builds the key from version and appId; for example, version 2 and appId 255 give
        /// "0002-00FF".
        /// </summary>
        public PgvInfo(ushort version, ushort appId, string appName, string comms)
            : this(GetPgvInfoKey(version, appId), version, appId, appName, comms)
        {

        }

        public PgvInfo(string pgvInfoKey, ushort version, ushort appId, string appName, string comms)
        {
            Version = version;
            AppId = appId;
            AppName = appName;
            Comms = comms;
            PgvInfoKey = pgvInfoKey;
            // Version fills the high 16 bits and appId the low 16, so 0x0002 and 0x0010 give
            // 0x00020010.
            PgvId = ((uint)version << 16) + appId;
        }

        public uint PgvId { get; private set; }
        public ushort Version { get; private set; }
        public ushort AppId { get; private set; }
        public string AppName { get; private set; }
        public string Comms { get; private set; }
        public string PgvInfoKey { get; private set; }
        public string FileName { get; set; }
        public string UnlockListName { get; set; }
        public string RequesterID { get; set; }

        /// <summary>
        /// Returns the Pgv Info Key which uniquely identifies a PGV based on its Version and App Id (GUID)
        /// </summary>
        public string GetPgvInfoKey()
        {
            // Recomputed from Version and AppId, so it can differ from PgvInfoKey when the second
            // constructor was given another key.
            return $"{Version.ToString("X4")}-{AppId.ToString("X4")}";
        }

        /// <summary>
        /// X4 pads to at least four uppercase hex digits, so a version above 0xFFFF prints more
        /// digits.
        /// </summary>
        public static string GetPgvInfoKey(uint version, ushort appId)
        {
            return $"{version.ToString("X4")}-{appId.ToString("X4")}";
        }

        public override string ToString()
        {
            return $"PgvInfoKey: {PgvInfoKey}, App Name: {AppName}, Comms: {Comms}";
        }
    }
}
