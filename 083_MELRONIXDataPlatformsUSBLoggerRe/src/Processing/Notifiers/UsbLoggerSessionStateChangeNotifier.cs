/*
 * Adapts the USB session info provider's start and stop events into recorder session state change
 * notifications, re-raising each one with this object as sender. A start also announces a stream
 * for the same data source and session under the fixed stream type name "USBLogger".
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;
using System;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Notifiers
{
    internal class UsbLoggerSessionStateChangeNotifier : ISessionStateChangeNotifier
    {
        public UsbLoggerSessionStateChangeNotifier(IUsbSessionInfoProvider sessionInfoProvider)
        {
            sessionInfoProvider.SessionStarted += SessionStateNotifier_SessionStarted;
            sessionInfoProvider.SessionStopped += SessionStateNotifier_SessionStopped;
        }

        public event EventHandler<RecorderSessionInfo>? SessionStarted;

        public event EventHandler<RecorderSessionInfo>? SessionStopped;

        public event EventHandler<RecorderSessionInfo>? SessionUpdated;

        public event EventHandler<RecorderSessionAssociationInfo>? SessionAssociationUpdated;

        public event EventHandler<RecorderStreamInfo>? StreamStarted;

        public event EventHandler<RecorderCoverageCursorInfo>? SessionCoverageCursorUpdated;

        public void MarkSessionAsComplete(string sessionKey)
        {
        }

        private void SessionStateNotifier_SessionStopped(object? sender, RecorderSessionInfo e)
        {
            this.SessionStopped?.Invoke(this, e);
        }

        private void SessionStateNotifier_SessionStarted(object? sender, RecorderSessionInfo e)
        {
            // The session event is raised before the stream event, so subscribers learn of the
            // session before its stream.
            var recorderStreamInfo = new RecorderStreamInfo(e.DataSource, e.SessionKey, "USBLogger");
            this.SessionStarted?.Invoke(this, e);
            this.StreamStarted?.Invoke(this, recorderStreamInfo);
        }
    }
}
