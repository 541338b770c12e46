using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Progress of the configuration processing of a session file: step ProgressStep of ProgressTotalSteps.
    /// </summary>
    public class FileSessionConfigurationProcessingStepEventArgs : EventArgs
    {
        /// <summary>
        /// Values are stored as given. Nothing checks that ProgressStep lies within
        /// ProgressTotalSteps or that the strings are non-null.
        /// </summary>
        public FileSessionConfigurationProcessingStepEventArgs(int progressStep, int progressTotalSteps, string progressMessage, SessionKey sessionKey, string filePath)
        {
            ProgressStep = progressStep;
            ProgressTotalSteps = progressTotalSteps;
            ProgressMessage = progressMessage;
            SessionKey = sessionKey;
            FilePath = filePath;
        }

        public int ProgressStep { get; }

        public int ProgressTotalSteps { get; }

        public string ProgressMessage { get; }

        public SessionKey SessionKey { get; }

        public string FilePath { get; }
    }
}
