using System;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Signals;

namespace ZenteRix.Client.Presentation.Displays
{
    /// <summary>
    /// <see cref="IActiveDisplayManager"/>: pages are compared by identity; a change is announced only when
    /// the active page or display changes. When the active display is removed (<see cref="DisplayRemoved"/>) there is
    /// no active display and <see cref="ActiveDisplayRemoved"/> is raised. Nothing in the program opens dialogs on a
    /// display, so <see cref="DialogOpenOnActiveDisplayChanged"/> is not raised and no dialog is open.
    /// </summary>
    public sealed class ActiveDisplayManager : IActiveDisplayManager
    {
        private readonly object sync = new object();
        private IDisplayViewModel activeDisplay;
        private IScopeIdentity activePage;

        public ActiveDisplayManager(ISignalBus signalBus)
        {
            signalBus.Subscribe<DisplayRemoved>(HandleDisplayRemoved);
        }

        public event EventHandler<ScopeIdentityEventArgs> ActiveDisplayChanged;

        public event EventHandler<ScopeIdentityEventArgs> ActivePageChanged;

        public event EventHandler ActiveDisplayRemoved;

        public event EventHandler<OverlayOnActiveDisplayChangedEventArgs> DialogOpenOnActiveDisplayChanged;

        public bool IsDialogOpenOnActiveDisplay { get; private set; }

        public IDisplayViewModel GetActiveDisplay()
        {
            lock (sync)
            {
                return activeDisplay;
            }
        }

        public string GetActiveDisplayTitle()
        {
            return GetActiveDisplay()?.Title ?? string.Empty;
        }

        public IXAxisMappingAdapter GetActiveDisplayXAxisMappingAdapter()
        {
            return GetActiveDisplay()?.XAxisMappingAdapter;
        }

        public IScopeIdentity GetActiveDisplayScopeIdentity()
        {
            return GetActiveDisplay()?.ScopeIdentity;
        }

        public IScopeIdentity GetActivePageScopeIdentity()
        {
            lock (sync)
            {
                return activePage;
            }
        }

        public bool IsActivePage(IScopeIdentity pageScopeIdentity)
        {
            return SameIdentity(GetActivePageScopeIdentity(), pageScopeIdentity);
        }

        public bool IsActiveDisplay(IScopeIdentity displayScopeIdentity)
        {
            return SameIdentity(GetActiveDisplayScopeIdentity(), displayScopeIdentity);
        }

        public void RemoveActivePage(IScopeIdentity pageScopeIdentity)
        {
            lock (sync)
            {
                if (!SameIdentity(activePage, pageScopeIdentity))
                {
                    return;
                }

                activePage = null;
            }

            ActivePageChanged?.Invoke(this, new ScopeIdentityEventArgs(null));
        }

        /// <summary>
        /// The active display's model is marked selected, and the previous one's no longer.
        /// </summary>
        public void SetActiveDisplay(IDisplayViewModel displayViewModel)
        {
            IDisplayViewModel previous;
            lock (sync)
            {
                if (ReferenceEquals(activeDisplay, displayViewModel))
                {
                    return;
                }

                previous = activeDisplay;
                activeDisplay = displayViewModel;
            }

            if (previous?.Display != null)
            {
                previous.Display.IsSelected = false;
            }

            if (displayViewModel?.Display != null)
            {
                displayViewModel.Display.IsSelected = true;
            }

            ActiveDisplayChanged?.Invoke(this, new ScopeIdentityEventArgs(displayViewModel?.ScopeIdentity));
        }

        public void SetActivePage(IScopeIdentity pageScopeIdentity)
        {
            lock (sync)
            {
                if (SameIdentity(activePage, pageScopeIdentity))
                {
                    return;
                }

                activePage = pageScopeIdentity;
            }

            ActivePageChanged?.Invoke(this, new ScopeIdentityEventArgs(pageScopeIdentity));
        }

        private void HandleDisplayRemoved(DisplayRemoved displayRemoved)
        {
            lock (sync)
            {
                if (activeDisplay?.ScopeIdentity == null || activeDisplay.ScopeIdentity.Identity != displayRemoved.Data)
                {
                    return;
                }

                activeDisplay = null;
            }

            ActiveDisplayRemoved?.Invoke(this, EventArgs.Empty);
        }

        private static bool SameIdentity(IScopeIdentity first, IScopeIdentity second)
        {
            if (first == null || second == null)
            {
                return first == null && second == null;
            }

            return first.Identity == second.Identity;
        }
    }
}
