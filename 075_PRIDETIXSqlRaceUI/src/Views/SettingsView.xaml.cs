using System.ComponentModel;
using PRIDETIX.SqlRace.UI.ViewModels;

namespace PRIDETIX.SqlRace.UI.Views
{
    /// <summary>
    /// Settings dialog: the section list and the selected section's view. It closes when the
    /// view model sets its dialog result.
    /// </summary>
    internal partial class SettingsView
    {
        public SettingsView(SettingsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.PropertyChanged += ViewModelPropertyChanged;
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SettingsViewModel.DialogResult))
            {
                DialogResult = ((SettingsViewModel)sender).DialogResult;
            }
        }
    }
}
