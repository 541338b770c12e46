/*
 * Presents a session that is associated with a parent session as a summary row fixed at level 1
 * and flagged as an associate. The parent's identifiers and key are read through the parent's
 * session controller and fall back to the Empty values when no parent was given. The name-based
 * indexer answers SessionType with the associated group and State with the summary's state text,
 * and defers all other names to the base indexer.
 */
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using SELNEVO.Core;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal class AssociatedSessionViewModel : SetSessionSummaryViewModel
    {
        private readonly IExtendedAssociateDetail associatedDetail;
        private readonly SessionViewModel parentSessionViewModel;

        public AssociatedSessionViewModel(ISessionSummary sessionSummary, IExtendedAssociateDetail associatedDetail, ISignalBus signalBus, SessionViewModel parentSessionViewModel, IDispatcherSchedulerProvider dispatcherSchedulerProvider) :
            base(signalBus, sessionSummary, dispatcherSchedulerProvider)
        {
            SessionSummary = sessionSummary;

            this.associatedDetail = associatedDetail;

            this.parentSessionViewModel = parentSessionViewModel;

            // Level is fixed at 1 rather than derived from the parent view model's level.
            Level = 1;
            IsAssociate = true;
        }

        public bool IsPrimary => false;

        public CompositeSessionIdentifier ParentCompositeSessionInstanceIdentifier => parentSessionViewModel?.SessionController.CompositeSessionInstanceIdentifier ?? CompositeSessionIdentifier.Empty;

        public SessionIdentifier ParentInstanceIdentifier => parentSessionViewModel?.SessionController.InstanceIdentifier ?? SessionIdentifier.Empty;

        public SessionKey ParentSessionKey => parentSessionViewModel?.SessionController.Key ?? SessionKey.Empty;

        public override object this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case "SessionType":
                        return associatedDetail.AssociatedGroup;
                    case "State":
                        // Yields null when there is no summary rather than reading a state.
                        return SessionSummary?.State.ToString();
                    default:
                        return base[propertyName];
                }
            }
        }
    }
}
