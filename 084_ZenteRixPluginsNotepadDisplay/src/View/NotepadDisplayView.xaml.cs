/*
 * Code-behind for the notepad view; its Loaded handler gives the notepad text box keyboard focus
 * the first time the control loads.
 */
using ZenteRix.Plugins.NotepadDisplay.Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.NotepadDisplay.View
{
	public partial class NotepadDisplayView : UserControl, INotepadDisplayView
	{
		/// <summary>
		/// Loaded can fire more than once; this flag limits the focus grab to the first load.
		/// </summary>
		private bool initialFocusHasBeenSet;

		public NotepadDisplayView()
		{
			InitializeComponent();
			Loaded += this.HandleNotepadDisplayViewLoaded;
		}

		public string Title { get; set; }

		private void HandleNotepadDisplayViewLoaded(object sender, RoutedEventArgs e)
		{
			if (!this.initialFocusHasBeenSet)
			{
				this.NotepadDisplayTextBox.Focus();
				this.initialFocusHasBeenSet = true;
			}
		}
	}
}
