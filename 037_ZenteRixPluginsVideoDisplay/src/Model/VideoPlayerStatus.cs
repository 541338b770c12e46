namespace ZenteRix.Plugins.VideoDisplay.Model
{
    /// <summary>
    /// The types of video statuses for VideoPlayerStatus enum
    /// </summary>
    internal enum VideoPlayerStatus
    {
        /// <summary>
        /// Default status - synchronized to LibVLCSharp - NothingSpecial = 0
        /// </summary>
        NothingSpecial,
        /// <summary>
        /// Starting to play a video - Vlc - Opening = 1
        /// </summary>
        Opening,
        /// <summary>
        /// Buffering video - synchronized to LibVLCSharp - Buffering = 2
        /// </summary>
        Buffering,
        /// <summary>
        /// Playing video - synchronized to LibVLCSharp - Playing = 3
        /// </summary>
        Playing,
        /// <summary>
        /// Paused video - synchronized to LibVLCSharp - Paused = 4
        /// </summary>
        Paused,
        /// <summary>
        /// Stopped video - synchronized to LibVLCSharp - Stopped = 5
        /// </summary>
        Stopped,
        /// <summary>
        /// Finish playing video - Vlc - Ended = 6
        /// </summary>
        Ended,
        /// <summary>
        /// Error occur while video playing - Error = 7
        /// </summary>
        Error
    }
}
