/*
 * Non-selectable marker view model used as a separator; it labels itself with the separator
 * resource text and does nothing when selected.
 */
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.F1Timeline.Properties;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    public class MarkerSeparatorViewModel : MarkerViewModel
    {
        public MarkerSeparatorViewModel(ICompositeSessionController compositeSession, IMarker marker)
            : base(compositeSession, marker)
        {
        }

        public override string Label => Resources.SeparatorTitle;
        public override bool IsSelectable => false;

        public override void OnSelected()
        {
        }
    }
}
