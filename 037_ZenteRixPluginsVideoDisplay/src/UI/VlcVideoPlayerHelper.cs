/*
 * A XAML behavior that fills a WindowsFormsHost with a new VlcVideoPanel and hands that panel's
 * player to the host's view model. Right-clicks on the panel's transparent overlay open the host's
 * WPF context menu with items from the view model.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

using Microsoft.Xaml.Behaviors;

using ZenteRix.Plugins.VideoDisplay.Interfaces;

namespace ZenteRix.Plugins.VideoDisplay.UI
{
    internal sealed class VlcVideoPlayerHelper : Behavior<WindowsFormsHost>
    {
        #region System methods

        protected override void OnAttached()
        {
            base.OnAttached();

            // Each attach builds a new panel, with its own LibVLC instance and player.
            vlcVideoPanel = new VlcVideoPanel();
            vlcVideoPanel.PanelHost.MouseDown += this.VideoPanelHostMouseDown;

            AssociatedObject.Child = vlcVideoPanel;
            // The view model receives the player only when the DataContext changes after this
            // subscription.
            AssociatedObject.DataContextChanged += VideoPlayerViewDataContextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            vlcVideoPanel.PanelHost.MouseDown -= this.VideoPanelHostMouseDown;
            AssociatedObject.DataContextChanged -= this.VideoPlayerViewDataContextChanged;
        }

        #endregion System methods

        #region Event handling

        private void VideoPanelHostMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Right)
            {
                return;
            }

            // Items are fetched from the view model at each right-click; nothing opens if the host
            // has no ContextMenu.
            var contextMenu = AssociatedObject.ContextMenu;
            if (contextMenu != null)
            {
                contextMenu.ItemsSource = videoPlayerViewModel.GetContextMenuItems();
                contextMenu.IsOpen = true;
                contextMenu.StaysOpen = true;
            }
        }

        /// <summary>
        /// Any DataContext that is not an IVideoPlayerViewModel becomes null here and no player
        /// is handed over.
        /// </summary>
        private void VideoPlayerViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            videoPlayerViewModel = AssociatedObject.DataContext as IVideoPlayerViewModel;
            if (videoPlayerViewModel != null)
            {
                videoPlayerViewModel.VideoPlayer = vlcVideoPanel.VlcMediaPlayer;
            }
        }

        #endregion Event handling

        /// <summary>
        /// Set by the DataContext handler and by OnAttached respectively; both are null before
        /// attaching.
        /// </summary>
        IVideoPlayerViewModel? videoPlayerViewModel;
        VlcVideoPanel? vlcVideoPanel;
    }
}
