/*
 * Describes a session: its key, identifier, type, data source and version, a historical flag,
 * free-form text details, a UTC offset and the keys of associated sessions.
 */
using System;
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts
{
    public class RecorderSessionInfo
    {
        public readonly string SessionKey;
        public readonly string Identifier;
        public readonly string Type; // type of the session e.g. Session, VirtualSession
        public readonly string DataSource;
        public readonly uint Version;
        /// <summary>
        /// A mutable Dictionary held by reference, so its entries can still change after
        /// construction, both through this field and through the caller's own reference.
        /// </summary>
        public readonly Dictionary<string, string> SessionDetails;
        public readonly TimeSpan UtcOffset;
        public readonly IReadOnlyList<string> AssociateSessionKeys;
        /// <summary>
        /// The only constructor always overwrites this from its historical argument.
        /// </summary>
        public readonly bool Historical = false;

        /// <summary>
        /// Assigns every argument as given; the associated keys and details are not copied or
        /// null-checked.
        /// </summary>
        public RecorderSessionInfo(string sessionKey, string identifier, string type, string dataSource, uint version, bool historical,
            Dictionary<string, string> sessionDetails, TimeSpan utcOffset, IReadOnlyList<string> associateSessionKeys)
        {
            SessionKey = sessionKey;
            Identifier = identifier;
            Type = type;
            DataSource = dataSource;
            Version = version;
            SessionDetails = sessionDetails;
            UtcOffset = utcOffset;
            AssociateSessionKeys = associateSessionKeys;
            Historical = historical;
        }
    }
}
