/*
 * Code-behind for the sessions view, which only loads its XAML content.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.SessionBrowser.Views
{
    partial class SessionSetsView : UserControl
    {
        #region Constructors
        public SessionSetsView()
        {
            InitializeComponent();
        }
        #endregion //Constructors
    }
}
