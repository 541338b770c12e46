using System;

namespace MELRONIX.DataPlatforms.Contracts.Specification.Entities
{
    /// <summary>
    /// Event data for a session whose configuration failed. ConfigId is the u32 id a config block
    /// carries.
    /// </summary>
    public class SessionCfgProcessingFailedEventArgs : EventArgs
    {
        public SessionCfgProcessingFailedEventArgs(string sessionKey, uint configId, string errorMessage)
        {
            SessionKey = sessionKey;
            ConfigId = configId;
            ErrorMessage = errorMessage;
        }

        public string SessionKey { get; }

        public uint ConfigId { get; }

        public string ErrorMessage { get; }
    }
}
