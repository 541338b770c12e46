using PRIDETIX.SqlRace.UI.ViewModels;

namespace PRIDETIX.SqlRace.UI.Views
{
    /// <summary>
    /// Settings page bound to the given view model.
    /// </summary>
    internal partial class LoggingOptionsView
    {
        public LoggingOptionsView(LoggingOptionsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
