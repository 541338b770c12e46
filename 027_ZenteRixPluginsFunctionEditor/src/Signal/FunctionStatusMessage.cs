/*
 * Signal type carrying status message details as its payload, passed to the base at construction.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Status;

namespace ZenteRix.Plugins.FunctionEditor.Signal
{
    internal sealed class FunctionStatusMessage : SignalBase<IStatusMessageDetails>
    {
        public FunctionStatusMessage(IStatusMessageDetails data)
            : base(data)
        {
        }
    }
}
