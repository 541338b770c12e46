/*
 * Code-behind that loads the video player layout and exposes it as IVideoPlayerView.
 */
using ZenteRix.Plugins.VideoDisplay.Interfaces;
using System.Windows.Controls;

namespace ZenteRix.Plugins.VideoDisplay.View
{
	/// <summary>
	/// Interaction logic for VideoPlayerView.xaml
	/// </summary>
	internal partial class VideoPlayerView : UserControl, IVideoPlayerView
	{
		public VideoPlayerView()
		{
			this.InitializeComponent();
		}
	}
}
