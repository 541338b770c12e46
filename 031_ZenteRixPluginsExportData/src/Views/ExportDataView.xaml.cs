/*
 * Window code-behind for the data export view. It gives the view model a way to close the window.
 * Pressing Delete in the selected parameters deletes them through the view model.
 */
using System.Windows;
using System.Windows.Input;
using ZenteRix.Plugins.ExportData.ViewModels;

namespace ZenteRix.Plugins.ExportData.Views
{
    public partial class ExportDataView : Window
    {
        public ExportDataView()
        {
            // The handler is attached before InitializeComponent, so a DataContext set while the
            // XAML loads still gets CloseWindowAction.
            this.DataContextChanged += ExportDataView_DataContextChanged;
            InitializeComponent();
        }

        private void HandleSelectedParametersKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                (DataContext as ExportDataViewModel)?.DeleteSelectedParameters();
            }
        }

        private void ExportDataView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // Any other DataContext, or null, is ignored, which leaves CloseWindowAction unset.
            if (!(DataContext is ExportDataViewModel vm))
                return;
            vm.CloseWindowAction = Close;
        }
    }
}
