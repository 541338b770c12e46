using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Raised when a session file has been loaded.
    /// </summary>
    public class FileSessionFileLoadedEventArgs : EventArgs
    {
        public FileSessionFileLoadedEventArgs(SessionKey sessionKey, string filePath)
        {
            SessionKey = sessionKey;
            FilePath = filePath;
        }

        public SessionKey SessionKey { get; }

        public string FilePath { get; }
    }
}
