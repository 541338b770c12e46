using System;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Platform.Presentation.Wpf.PrintOptions
{
    /// <summary>
    /// The session details printed with a display: the identifier and date of the primary session of the display's set.
    /// </summary>
    public sealed class SessionDetailsPrintOptionViewModel : BindableBase
    {
        private Func<ICompositeSessionContainerController> getCompositeSessionContainerController;
        private string sessionIdentifier;
        private DateTime? sessionDate;

        /// <summary>
        /// The primary session's identifier; null when the display shows no session.
        /// </summary>
        public string SessionIdentifier
        {
            get => sessionIdentifier;
            private set => SetProperty(ref sessionIdentifier, value);
        }

        /// <summary>
        /// The primary session's date; null when the display shows no session.
        /// </summary>
        public DateTime? SessionDate
        {
            get => sessionDate;
            private set => SetProperty(ref sessionDate, value);
        }

        /// <summary>
        /// Takes the details from the set the function gives (the display's set at the time of each refresh).
        /// </summary>
        public void Initialise(Func<ICompositeSessionContainerController> getCompositeSessionContainer)
        {
            getCompositeSessionContainerController = getCompositeSessionContainer;
            RefreshSessionDetails();
        }

        /// <summary>
        /// Reads the details of the set's primary session again.
        /// </summary>
        public void RefreshSessionDetails()
        {
            var primary = getCompositeSessionContainerController?.Invoke()?.PrimaryCompositeSession;
            SessionIdentifier = primary?.Identifier;
            SessionDate = primary?.SessionEpochDate;
        }
    }
}
