/*
 * A WinForms panel that builds its own LibVLC instance, player with mouse input enabled, and
 * VideoView, and wraps all three in a VlcMediaPlayer that disposes them.
 */
using System.Windows.Forms;

using LibVLCSharp.Shared;
using LibVLCSharp.WinForms;

using ZenteRix.Plugins.VideoDisplay.MediaPlayer;

namespace ZenteRix.Plugins.VideoDisplay.UI
{
    internal sealed class VlcVideoPanel : Panel
    {
        #region Constructors

        public VlcVideoPanel()
        {
            var libVlc = new LibVLC();
            var player = new LibVLCSharp.Shared.MediaPlayer(libVlc)
            {
                EnableMouseInput = true,
            };
            var videoView = new VideoView
            {
                MediaPlayer = player,
            };
            VlcMediaPlayer = new VlcMediaPlayer(player, libVlc, videoView);

            PanelHost = new TransparentPanel();

            // Added first, the overlay sits above the video view in WinForms z-order, with both
            // docked to fill the panel.
            Controls.Add(PanelHost);
            Controls.Add(videoView);

            PanelHost.Dock = DockStyle.Fill;
            videoView.Dock = DockStyle.Fill;
        }

        public TransparentPanel PanelHost { get; }

        #endregion Constructors

        #region Properties

        public VlcMediaPlayer VlcMediaPlayer { get; }

        #endregion Properties
    }
}
