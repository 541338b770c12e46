namespace ZenteRix.Plugins.TelraVex.Interfaces
{
    using System;
    using SELNEVO.Core;

    /// <summary>
    /// The session a TelraVex recorder writes: created on a recorder queue, configured from the
    /// first messages, and closed or removed when recording ends.
    /// </summary>
    internal interface IElbetiaSession
    {
        event EventHandler<EventArgs> SessionTimeout;

        bool IsRecording { get; set; }

        bool ConfigurationProcessed { get; set; }

        SessionKey SessionKey { get; set; }

        RecorderQueue RecorderQueue { get; set; }

        void CreateSession(RecorderQueue queue, string connection, string sessionIdFormat);

        void CloseSession();

        void RemoveSession();

        void CreateConfiguration();
    }
}
