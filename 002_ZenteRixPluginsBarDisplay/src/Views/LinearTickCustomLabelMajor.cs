using ActiproSoftware.Windows.Controls.Gauge;
using ZenteRix.Plugins.BarDisplay.ViewModels;

namespace ZenteRix.Plugins.BarDisplay.Views
{
    /// <summary>
    /// Used as a wrapper around the LinearTickMajor component to format interval markers as per the parameter settings.
    ///  We use this rather than simply overidding the FormatValue method in the ParameterViewModel because FormatValue is used in other views (such as watch window etc)
    /// and we do not want to inadvertantly change other views
    /// </summary>
    internal class LinearTickCustomLabelMajor : LinearTickLabelMajor
    {
        /// <summary>
        /// Throws if DataContext is not a ParameterViewModel.
        /// </summary>
        protected override string GetValueText(double value) => (this.DataContext as ParameterViewModel).Model.FormatValue(value).Trim();
    }
}
