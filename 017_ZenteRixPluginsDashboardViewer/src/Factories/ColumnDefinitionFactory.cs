using System;
using ZenteRix.Plugins.Dashboard.Viewer.Controls;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;

namespace ZenteRix.Plugins.Dashboard.Viewer.Factories
{
    /// <summary>
    /// Creates the definition of one grid column.
    /// </summary>
    internal sealed class ColumnDefinitionFactory : IColumnDefinitionFactory
    {

        /// <summary>
        /// Every call gives a new definition. Key, parameter, name and index pass through
        /// unchecked.
        /// </summary>
        public IColumnDefinition Create(Guid key, IDashboardParameterViewModel parameter, string name, int index)
        {
            return new ColumnDefinition(key, parameter, name, index);
        }
    }
}
