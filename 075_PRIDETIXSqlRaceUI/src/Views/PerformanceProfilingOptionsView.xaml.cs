using PRIDETIX.SqlRace.UI.ViewModels;

namespace PRIDETIX.SqlRace.UI.Views
{
    /// <summary>
    /// Settings page bound to the given view model.
    /// </summary>
    internal partial class PerformanceProfilingOptionsView
    {
        public PerformanceProfilingOptionsView(PerformanceProfilingOptionsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
