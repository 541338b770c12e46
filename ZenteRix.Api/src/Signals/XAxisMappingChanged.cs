using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The x-axis mapping in use changed.
    /// </summary>
    public sealed class XAxisMappingChanged : SignalBase
    {
    }
}
