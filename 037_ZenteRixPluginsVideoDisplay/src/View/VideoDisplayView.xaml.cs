/*
 * Code-behind that loads the video display layout and lets the host treat it as an IDisplay with a
 * settable Title.
 */
using System.Windows.Controls;

using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.VideoDisplay.View
{
	/// <summary>
	/// Interaction logic for VideoDisplayView.xaml
	/// </summary>
	internal partial class VideoDisplayView : UserControl, IDisplay
	{
		#region Constructor
		public VideoDisplayView()
		{
			this.InitializeComponent();
		}
		#endregion
		#region Public Properties
		public string Title { get; set; }
		#endregion
	}
}
