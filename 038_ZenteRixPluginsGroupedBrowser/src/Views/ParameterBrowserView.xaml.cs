/*
 * Code-behind for the parameter browser tool view; it maps the IView DataContext member onto the
 * control's own DataContext property.
 */
using System.Windows.Controls;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;

namespace ZenteRix.Plugins.GroupedBrowser.Views
{
    public partial class ParameterBrowserView :  UserControl, IGroupedBrowserToolView
    {
        public ParameterBrowserView()
        {
            InitializeComponent();
        }

        object IView.DataContext { get => DataContext; set => DataContext = value; }
    }
}
