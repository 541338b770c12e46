using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Raised when a session file's configuration can be read.
    /// </summary>
    public class FileSessionConfigurationAvailableEventArgs : EventArgs
    {
        public FileSessionConfigurationAvailableEventArgs(SessionKey sessionKey, string filePath)
        {
            SessionKey = sessionKey;
            FilePath = filePath;
        }

        public SessionKey SessionKey { get; }

        public string FilePath { get; }
    }
}
