/*
 * Immutable event data describing a player error in four strings. VlcMediaPlayer fills only
 * Message, from LibVLC's error dialog text, and passes empty strings for the call site, assembly
 * version and stack trace.
 */
using System;

namespace ZenteRix.Plugins.VideoDisplay.Model
{
    internal sealed class VideoPlayerErrorsEventArgs : EventArgs
    {
        #region Constructors

        public VideoPlayerErrorsEventArgs(string message, string callSite, string assemblyVersion, string stackTrace)
        {
            Message = message;
            CallSite = callSite;
            AssemblyVersion = assemblyVersion;
            StackTrace = stackTrace;
        }

        #endregion Constructors

        #region Properties

        public string AssemblyVersion { get; }
        public string CallSite { get; }
        public string Message { get; }
        public string StackTrace { get; }

        #endregion Properties
    }
}
