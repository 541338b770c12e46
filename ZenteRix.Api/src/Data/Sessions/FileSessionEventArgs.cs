using System;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A session file was indexed or deleted.
    /// </summary>
    public sealed class FileSessionEventArgs : EventArgs
    {
        public FileSessionEventArgs(SessionKey sessionKey, string filePath)
        {
            SessionKey = sessionKey;
            FilePath = filePath;
        }

        public SessionKey SessionKey { get; }

        public string FilePath { get; }
    }
}
