namespace ZenteRix.Plugins.VideoDisplay.Interfaces
{
    /// <summary>
    /// The view of one video player, shown for each player view model of the display.
    /// </summary>
    internal interface IVideoPlayerView
    {
    }
}
