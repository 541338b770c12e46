using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The x-axis mappings or their settings changed.
    /// </summary>
    public sealed class XAxisMappingsUpdated : SignalBase
    {
    }
}
