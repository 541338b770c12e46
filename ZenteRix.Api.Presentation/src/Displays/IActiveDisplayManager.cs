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
        /// Forgets the page when it is the active one (it is being closed).
        /// </summary>
        void RemoveActivePage(IScopeIdentity pageScopeIdentity);

        void SetActiveDisplay(IDisplayViewModel displayViewModel);

        void SetActivePage(IScopeIdentity pageScopeIdentity);
    }
}
