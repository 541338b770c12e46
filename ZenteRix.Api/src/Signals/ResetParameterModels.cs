using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks to reset the parameter models (the parameters' stored display settings) to their defaults; the parameter
    /// property service follows it.
    /// </summary>
    public sealed class ResetParameterModels : SignalBase
    {
    }
}
