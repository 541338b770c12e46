using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when every plug-in has shut down.
    /// </summary>
    public sealed class PluginsShutdownCompleted : SignalBase
    {
    }
}
