using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Raised when a session file's configuration has been loaded.
    /// </summary>
    public class FileSessionConfigurationLoadedEventArgs : EventArgs
    {
        public FileSessionConfigurationLoadedEventArgs(SessionKey sessionKey, string filePath)
        {
            SessionKey = sessionKey;
            FilePath = filePath;
        }

        public SessionKey SessionKey { get; }

        public string FilePath { get; }
    }
}
