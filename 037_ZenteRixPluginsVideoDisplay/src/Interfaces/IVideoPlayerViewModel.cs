using System;
using System.Collections.Generic;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Plugins.VideoDisplay.Helpers;
using ZenteRix.Plugins.VideoDisplay.Model;

namespace ZenteRix.Plugins.VideoDisplay.Interfaces
{
    /// <summary>
    /// One video bound to the session timeline; disposing it should release its player.
    /// </summary>
    internal interface IVideoPlayerViewModel : IDisposable
    {
        event EventHandler OnClose;

        event EventHandler<VideoFilesEventArgs> OnDropFiles;

        /// <summary>
        /// Raised with the new video position so other players and the timeline can follow.
        /// </summary>
        event EventHandler<long> OnVideoPositionChange;

        /// <summary>
        /// Decides whether this player only sends position events or also reacts to them.
        /// </summary>
        LockMode LockMode { get; }

        bool OptionsPanelVisible { get; }

        /// <summary>
        /// Gets the value of the timeline corresponding to this video.
        /// </summary>
        long TimelineValue { get; }

        /// <summary>
        /// Gets or sets the video file.
        /// </summary>
        string VideoFile { get; set; }

        /// <summary>
        /// Gets the offset of the video from the timeline start.
        /// </summary>
        long VideoOffset { get; }

        /// <summary>
        /// Gets or sets the video player.
        /// </summary>
        IMediaPlayer VideoPlayer { get; set; }

        /// <summary>
        /// Called when the session cursor moves, so the video can seek to the matching time.
        /// </summary>
        void DataPointChanged(ICompositeSessionController compositeSession);

        /// <summary>
        /// Loads the movie.
        /// </summary>
        void LoadMovie();
        
        /// <summary>
        /// Menu entries offered for this player.
        /// </summary>
        IEnumerable<IContextMenuItemViewModel> GetContextMenuItems();

        void PauseVideo();
        
        /// <summary>
        /// Updates the settings.
        /// </summary>
        /// <param name="videoPlayerSetting">The video player setting.</param>
        void UpdateSettings(VideoPlayerSetting videoPlayerSetting);
    }
}
