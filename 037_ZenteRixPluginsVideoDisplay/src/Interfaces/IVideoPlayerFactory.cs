/*
 * Contract for creating a video player view model from a set of context menu items and a player
 * setting; the returned view model exposes GetContextMenuItems and UpdateSettings.
 */
using System.Collections.Generic;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Plugins.VideoDisplay.Helpers;

namespace ZenteRix.Plugins.VideoDisplay.Interfaces
{
    internal interface IVideoPlayerFactory
    {
        IVideoPlayerViewModel GetVideoPlayerViewModel(IEnumerable<IContextMenuItemViewModel> contextMenuItems, VideoPlayerSetting videoPlayerSetting);
    }
}
