using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when a tool window closes; carries its identity.
    /// </summary>
    public sealed class ToolWindowClosed : SignalBase<string>
    {
        public ToolWindowClosed(string identity)
            : base(identity)
        {
        }
    }
}
