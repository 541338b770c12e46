using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks to build every function.
    /// </summary>
    public sealed class BuildAllFunctions : SignalBase
    {
    }
}
