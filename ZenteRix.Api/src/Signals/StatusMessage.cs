using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Status;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks the status bar to show a message.
    /// </summary>
    public sealed class StatusMessage : SignalBase<IStatusMessageDetails>
    {
        public StatusMessage(IStatusMessageDetails data)
            : base(data)
        {
        }
    }
}
