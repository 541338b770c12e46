using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when a tool window is hidden; carries its identity.
    /// </summary>
    public sealed class ToolWindowHidden : SignalBase<string>
    {
        public ToolWindowHidden(string identity)
            : base(identity)
        {
        }
    }
}
