/*
 * Event data with one timestamp; VlcMediaPlayer fills it with its interpolated playback time in
 * milliseconds, on timer ticks and after seeks.
 */
using System;

namespace ZenteRix.Plugins.VideoDisplay.Model
{
    internal sealed class VideoFrameEventArgs : EventArgs
    {
        #region Constructors

        public VideoFrameEventArgs(long timestamp)
        {
            Timestamp = timestamp;
        }

        #endregion Constructors

        #region Properties

        public long Timestamp { get; }

        #endregion Properties
    }
}
