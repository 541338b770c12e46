using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Raised when a configuration set of a session file could not be processed.
    /// </summary>
    public class FileSessionConfigurationProcessingErrorEventArgs : EventArgs
    {
        public FileSessionConfigurationProcessingErrorEventArgs(string errorMessage, string configurationSetId, SessionKey sessionKey, string filePath)
        {
            ErrorMessage = errorMessage;
            ConfigurationSetId = configurationSetId;
            SessionKey = sessionKey;
            FilePath = filePath;
        }

        public string ErrorMessage { get; }

        public string ConfigurationSetId { get; }

        public SessionKey SessionKey { get; }

        public string FilePath { get; }
    }
}
