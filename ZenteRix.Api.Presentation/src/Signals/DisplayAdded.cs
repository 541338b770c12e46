using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// Sent when a display has been added to a page.
    /// </summary>
    public sealed class DisplayAdded : SignalBase<IDisplayViewModel>
    {
        public DisplayAdded(IDisplayViewModel displayViewModel)
            : base(displayViewModel)
        {
        }
    }
}
