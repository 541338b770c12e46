using System;

namespace MELRONIX.DataPlatforms.Contracts.Specification.Entities
{
    /// <summary>
    /// Event data for a session whose configuration was processed, with its result.
    /// </summary>
    public class SessionCfgProcessedEventArgs : EventArgs
    {
        public SessionCfgProcessedEventArgs(string sessionKey, CfgResultInfo cfgResultInfo)
        {
            SessionKey = sessionKey;
            CfgResultInfo = cfgResultInfo;
        }

        public string SessionKey { get; }

        public CfgResultInfo CfgResultInfo { get; }
    }
}
