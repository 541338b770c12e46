/*
 * Code-behind for the session details XAML view; the constructor only loads the markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.Recorders.Common.SessionDetails
{
    /// <summary>
    /// Interaction logic for SessionDetailsView.xaml
    /// </summary>
    public partial class SessionDetailsView : UserControl
    {
        public SessionDetailsView()
        {
            InitializeComponent();
        }
    }
}
