/*
 * Declares notifications for sessions that start, stop, update or change association, for streams
 * that start, and for coverage cursor updates, plus one call that marks a session complete.
 */
using System;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions
{
    public interface ISessionStateChangeNotifier
    {
        event EventHandler<RecorderSessionInfo> SessionStarted;

        event EventHandler<RecorderSessionInfo> SessionStopped;

        event EventHandler<RecorderSessionInfo> SessionUpdated;

        event EventHandler<RecorderSessionAssociationInfo> SessionAssociationUpdated;

        event EventHandler<RecorderStreamInfo> StreamStarted;

        event EventHandler<RecorderCoverageCursorInfo> SessionCoverageCursorUpdated;

        /// <summary>
        /// Takes only a session key, whereas every event above carries an info object that also
        /// names the data source.
        /// </summary>
        void MarkSessionAsComplete(string sessionKey);
    }
}
