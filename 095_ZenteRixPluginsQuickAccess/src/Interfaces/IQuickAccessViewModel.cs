using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.QuickAccess.Interfaces
{
    /// <summary>
    /// Provides services used to search for functions.
    /// </summary>
    internal interface IQuickAccessViewModel
    {
        IDataConnectionController GetDataConnectionController();
        IFunctionService GetFunctionService();
    }
}
