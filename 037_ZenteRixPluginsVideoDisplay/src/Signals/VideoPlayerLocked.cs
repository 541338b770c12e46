/*
 * A signal carrying the IVideoPlayerViewModel it concerns; the class adds nothing to SignalBase,
 * which receives the view model through the constructor.
 */
using ZenteRix.Api.Core.Signals;

using ZenteRix.Plugins.VideoDisplay.Interfaces;

namespace ZenteRix.Plugins.VideoDisplay.Signals
{
    internal class VideoPlayerLocked : SignalBase<IVideoPlayerViewModel>
    {
        #region Constructors

        public VideoPlayerLocked(IVideoPlayerViewModel videoPlayerViewModel) : base(videoPlayerViewModel)
        {
        }

        #endregion Constructors
    }
}
