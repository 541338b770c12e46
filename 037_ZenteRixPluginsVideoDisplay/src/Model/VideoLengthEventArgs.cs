/*
 * Event data with one duration; VlcMediaPlayer fills it from LibVLC's LengthChanged event, which
 * reports the media length in milliseconds.
 */
using System;

namespace ZenteRix.Plugins.VideoDisplay.Model
{
    internal sealed class VideoLengthEventArgs : EventArgs
    {
        #region Constructors

        public VideoLengthEventArgs(long duration)
        {
            Duration = duration;
        }

        #endregion Constructors

        #region Properties

        public long Duration { get; }

        #endregion Properties
    }
}
