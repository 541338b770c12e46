using System;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// The page and the display that are active (selected last).
    /// </summary>
    public interface IActiveDisplayManager
    {
        event EventHandler<ScopeIdentityEventArgs> ActiveDisplayChanged;

        event EventHandler<ScopeIdentityEventArgs> ActivePageChanged;

        /// <summary>
        /// The active display was removed (closed); there is no active display now.
        /// </summary>
        event EventHandler ActiveDisplayRemoved;

        /// <summary>
        /// A dialog on the active display was opened or closed.
        /// </summary>
        event EventHandler<OverlayOnActiveDisplayChangedEventArgs> DialogOpenOnActiveDisplayChanged;

        /// <summary>
        /// Whether a dialog is open on the active display.
        /// </summary>
        bool IsDialogOpenOnActiveDisplay { get; }

        IDisplayViewModel GetActiveDisplay();

        /// <summary>
        /// The active display's title, or an empty string when no display is active.
        /// </summary>
        string GetActiveDisplayTitle();

        IScopeIdentity GetActivePageScopeIdentity();

        /// <summary>
        /// The scope identity of the active display; null when no display is active.
        /// </summary>
        IScopeIdentity GetActiveDisplayScopeIdentity();

        /// <summary>
        /// The x-axis mapping of the active display; null when there is none or it plots against time.
        /// </summary>
        IXAxisMappingAdapter GetActiveDisplayXAxisMappingAdapter();

        bool IsActivePage(IScopeIdentity pageScopeIdentity);

        /// <summary>
        /// Whether the display of the scope is the active one.
        /// </summary>
        bool IsActiveDisplay(IScopeIdentity displayScopeIdentity);

        /// <summary>
        /// Forgets the page when it is the active one (it is being closed).
        /// </summary>
        void RemoveActivePage(IScopeIdentity pageScopeIdentity);

        void SetActiveDisplay(IDisplayViewModel displayViewModel);

        void SetActivePage(IScopeIdentity pageScopeIdentity);
    }
}
