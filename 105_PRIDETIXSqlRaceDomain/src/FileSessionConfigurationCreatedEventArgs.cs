using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Raised when a configuration set has been created from a session file.
    /// </summary>
    public class FileSessionConfigurationCreatedEventArgs : EventArgs
    {
        public FileSessionConfigurationCreatedEventArgs(SessionKey sessionKey, string filePath)
        {
            SessionKey = sessionKey;
            FilePath = filePath;
        }

        public SessionKey SessionKey { get; }

        public string FilePath { get; }
    }
}
