using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.ViewModels;

namespace ZenteRix.Plugins.Dashboard.Viewer.Factories
{
    /// <summary>
    /// Wraps a configured dashboard parameter in its view model.
    /// </summary>
    internal sealed class DashboardParameterViewModelFactory : IDashboardParameterViewModelFactory
    {

        /// <summary>
        /// Every call wraps the parameter in a new view model. Two calls with one parameter give
        /// two separate instances.
        /// </summary>
        public IDashboardParameterViewModel Create(IDashboardParameter parameter)
        {
            return new DashboardParameterViewModel(parameter);
        }
    }
}
