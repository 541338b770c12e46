using System;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.ViewModels;

namespace ZenteRix.Plugins.Dashboard.Viewer.Factories
{
    /// <summary>
    /// Creates one grid cell for a parameter.
    /// </summary>
    internal sealed class ParameterDataViewModelFactory : IParameterDataViewModelFactory
    {

        /// <summary>
        /// Every call gives a new cell. A duplicate key is not detected and gives a second cell.
        /// </summary>
        public IParameterDataViewModel Create(Guid key, string name)
        {
            return new ParameterDataViewModel(key, name);
        }
    }
}
