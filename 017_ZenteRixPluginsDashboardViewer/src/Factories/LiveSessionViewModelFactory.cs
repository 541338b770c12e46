using System.Collections.Generic;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.ViewModels;

namespace ZenteRix.Plugins.Dashboard.Viewer.Factories
{
    /// <summary>
    /// Creates the grid row of one live session from its cells.
    /// </summary>
    internal sealed class LiveSessionViewModelFactory : ILiveSessionViewModelFactory
    {

        public ILiveSessionViewModel Create(string key, IEnumerable<IParameterDataViewModel> parameterDataViewModels)
        {
            return new LiveSessionViewModel(key, parameterDataViewModels);
        }
    }
}
