/*
 * Code-behind for the error list user control; its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.DataGrid;

using ActiproSoftware.Windows.Input;

namespace ZenteRix.Plugins.ErrorDisplay.Views
{
    /// <summary>
    /// Interaction logic for ErrorListView.xaml
    /// </summary>
    public partial class ErrorListView : UserControl
    {
        public ErrorListView()
        {
            this.InitializeComponent();
        }
    }
}
