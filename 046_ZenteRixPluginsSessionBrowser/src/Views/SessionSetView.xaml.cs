/*
 * Code-behind for the session set view, whose constructor only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Grids;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Properties;
using ZenteRix.Plugins.SessionBrowser.ViewModels;

namespace ZenteRix.Plugins.SessionBrowser.Views
{
    partial class SessionSetView
    {
        #region Constructors
        public SessionSetView()
        {
            InitializeComponent();
        }
        #endregion //Constructors
    }
}
