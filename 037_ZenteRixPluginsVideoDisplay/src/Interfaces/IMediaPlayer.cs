using System;
using System.Threading;
using ZenteRix.Plugins.VideoDisplay.Helpers;
using ZenteRix.Plugins.VideoDisplay.Model;

namespace ZenteRix.Plugins.VideoDisplay.Interfaces
{
    /// <summary>
    /// Playback contract for one video; implementations own native player resources and must be
    /// disposed.
    /// </summary>
    internal interface IMediaPlayer : IDisposable
    {
        event EventHandler<VideoPlayerErrorsEventArgs> OnError;

        event EventHandler<VideoLengthEventArgs> OnLengthChanged;

        event EventHandler OnMuted;

        /// <summary>
        /// Raised with the new status whenever playback state changes.
        /// </summary>
        event EventHandler<VideoPlayerStatus> OnStateChange;

        /// <summary>
        /// Raised as the playback position moves, carrying the current frame details.
        /// </summary>
        event EventHandler<VideoFrameEventArgs> OnVideoTimeChange;

        /// <summary>
        /// Length of the loaded video; the length-changed event reports updates to it.
        /// </summary>
        long Duration { get; }

        bool Loop { get; set; }

        bool Mute { get; set; }

        bool PlayAudio { get; set; }

        /// <summary>
        /// Gets or sets the position time - the current position in the video being played.
        /// </summary>
        long PositionTime { get; set; }

        /// <summary>
        /// Current playback state, using the same ordinal values as the LibVLCSharp states.
        /// </summary>
        VideoPlayerStatus Status { get; }

        /// <summary>
        /// Loads the video and shows the frame at the given position without starting playback.
        /// </summary>
        void LoadFirstFrame(long goToPosition);

        void NextFrame();

        void Pause();

        void Play();

        /// <summary>
        /// Steps one frame back; together with NextFrame this supports frame-by-frame review.
        /// </summary>
        void PrevFrame();

        /// <summary>
        /// Sets the action to updating progress window when new file is open or controller like URL needs more information from user.
        /// </summary>
        /// <param name="updateProgressAction">The update progress action.</param>
        /// <param name="displayProgressAction">Used when opening video file and need to show progress window.</param>
        /// <param name="questionAction">Used when a question needs to be asked of the user on the UI thread.</param>
        /// <param name="loginAction">Used when a username and password are necessary to access an item.</param>
        void SetDialogHandlers(
            Action<float> updateProgressAction,
            Action<bool, float, CancellationToken> displayProgressAction,
            Func<string, string, string, string, int, CancellationToken, int?> questionAction,
            Func<string, string, bool, CancellationToken, UserPasswordDetail?> loginAction);

        /// <summary>
        /// Sets the file to play.
        /// </summary>
        /// <param name="file">The file.</param>
        void SetFileToPlay(string file);

        /// <summary>
        /// Sets the license key, user name and email to be used with creating MediaPlayer.
        /// </summary>
        /// <param name="videoPlayerLicenseKey">The video player license key.</param>
        /// <param name="videoPlayerUserName">User name.</param>
        /// <param name="videoPlayerEmail">The email.</param>
        void SetLicenseKey(string videoPlayerLicenseKey, string videoPlayerUserName, string videoPlayerEmail);

        /// <summary>
        /// Sets the playback rate multiplier.
        /// </summary>
        void SetSpeed(float value);

        void Stop();
    }
}
