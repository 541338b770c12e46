/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.SessionBrowser.Views
{
    partial class SessionBrowserConfigurationView : UserControl
    {
        public SessionBrowserConfigurationView()
        {
            InitializeComponent();
        }
    }
}
