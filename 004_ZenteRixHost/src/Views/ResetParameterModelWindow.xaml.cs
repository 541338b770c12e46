using System.Windows;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace ZenteRix.Host.Views
{
    /// <summary>
    /// The reset parameter models dialog: the Reset button runs the view model's command and closes the dialog.
    /// </summary>
    internal partial class ResetParameterModelWindow : AtlasWindow, IResetParameterModelWindow
    {
        public ResetParameterModelWindow()
        {
            InitializeComponent();
        }

        private void HandleResetButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
