using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api
{
    /// <summary>
    /// Asks the active page to add a display.
    /// </summary>
    public sealed class AddDisplay : SignalBase<AddDisplayArgs>
    {
        public AddDisplay(AddDisplayArgs args)
            : base(args)
        {
        }
    }
}
