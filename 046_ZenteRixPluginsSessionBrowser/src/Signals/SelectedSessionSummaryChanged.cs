/*
 * Signal with no payload in its base type; it hands the session summary properties view model to
 * handlers through a settable property.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Plugins.SessionBrowser.Signals
{
    internal class SelectedSessionSummaryChanged : SignalBase
    {
        public SelectedSessionSummaryChanged(ISessionSummaryPropertiesViewModel propertiesViewModel)
        {
            this.PropertiesViewModel = propertiesViewModel;
        }

        public ISessionSummaryPropertiesViewModel PropertiesViewModel { get; set; }
    }
}
