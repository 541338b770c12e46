using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when a tool window opens; carries its identity.
    /// </summary>
    public sealed class ToolWindowOpened : SignalBase<string>
    {
        public ToolWindowOpened(string identity)
            : base(identity)
        {
        }
    }
}
