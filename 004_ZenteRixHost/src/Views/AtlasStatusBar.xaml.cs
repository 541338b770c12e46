using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ZenteRix.Host.Views
{
    /// <summary>
    /// Interaction logic for AtlasStatusBar.xaml
    /// </summary>
    public partial class AtlasStatusBar : UserControl
    {
        public AtlasStatusBar()
        {
            InitializeComponent();
        }

        // Various interactions i.e. mouse activity to manage the error popup visibility.
        private bool overErrorPopup;

        #region AtlasStatusBar.Behaviour

        /// <summary>
        /// The popup is shown only when there are errors to list.
        /// </summary>
        private void HandleErrorBoxMouseEnter(object sender, MouseEventArgs e)
        {
            // There are no errors, no need to display the popup.
            if (this.ErrorItemsControl.Items.Count == 0) { return; }

            ErrorsPopup.IsOpen = true;
        }

        private void HandleErrorBoxMouseLeave(object sender, MouseEventArgs e)
        {
            // Don't close when mouse leaves this control if over the popup.
            if (overErrorPopup)
            {
                return;
            }
            ErrorsPopup.IsOpen = false;
        }

        private void HandleErrorsPopupMouseEnter(object sender, MouseEventArgs e)
        {
            overErrorPopup = true;
        }

        private void HandleErrorsPopupMouseLeave(object sender, MouseEventArgs e)
        {
            // The mouse is no longer over the popup, so force the popup closed.
            overErrorPopup = false;
            // The popup closes on leaving it, even if the mouse goes back over the error box,
            // until the box is entered again.
            ErrorsPopup.IsOpen = false;
        }

        #endregion
    }
}
