/*
 * Contract that loads a dashboard configuration from a path and saves one back. Saving takes both
 * the configuration object and the list of page view models, so callers must pass the current
 * pages when persisting.
 */
using System.Collections.Generic;

using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services
{
    interface IDashboardConfigurationService
    {
        IDashboardConfiguration LoadConfiguration(string path);
        void SaveConfiguration(string path, IDashboardConfiguration dashboardConfiguration, IList<IPageViewModel> pageViewModels);
    }
}
