using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Models;

namespace ZenteRix.Plugins.Dashboard.Viewer.Factories
{
    /// <summary>
    /// Creates the data holder of one parameter of a live session.
    /// </summary>
    internal sealed class ParameterDataFactory : IParameterDataFactory
    {

        public IDashboardParameterData Create(string name, int staleTimeMs)
        {
            return new ParameterData(name, staleTimeMs);
        }
    }
}
