using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Menu;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// Base of the view models of the layout's windows: an instance identifier, the scope identity taken
    /// from the model (page, display or tool window) when initialised, title, open and selected state,
    /// and signal subscriptions that end when the view model is disposed.
    /// </summary>
    public abstract class ScopedActiveViewModelBase : ViewModelBase, IScopedActiveViewModel
    {
        private readonly List<IDisposable> signalSubscriptions = new List<IDisposable>();
        private bool isActive;
        private bool isLockedToCurrentAssociation;
        private ImageSource imageSource;
        private bool isOpen;
        private bool isSelected;
        private bool shouldRetrieveData;
        private IScopeIdentity scopeIdentity;
        private string title;

        protected ScopedActiveViewModelBase(ILogger logger, ISignalBus signalBus, ISessionService sessionService,
            IContextMenuManager contextMenuManager)
        {
            Logger = logger;
            SignalBus = signalBus;
            SessionService = sessionService;
            ContextMenuManager = contextMenuManager;
        }

        public IScopeIdentity ScopeIdentity
        {
            get => scopeIdentity;
            set => SetProperty(ref scopeIdentity, value);
        }

        public virtual string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public virtual bool IsOpen
        {
            get => isOpen;
            set => SetProperty(ref isOpen, value);
        }

        public virtual bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value)
                {
                    return;
                }

                isSelected = value;
                OnIsSelectedChanged();
            }
        }

        public virtual bool ShouldRetrieveData
        {
            get => shouldRetrieveData;
            set
            {
                if (shouldRetrieveData == value)
                {
                    return;
                }

                shouldRetrieveData = value;
                NotifyShouldRetrieveDataChanged();
            }
        }

        public bool IsActive
        {
            get => isActive;
            set => SetProperty(ref isActive, value, OnIsActiveChanged);
        }

        /// <summary>
        /// Runs when the view model became the active one or stopped being it.
        /// </summary>
        protected virtual void OnIsActiveChanged()
        {
            Logger.Debug($"{Title}: active {IsActive}");
        }

        /// <summary>
        /// Whether the window keeps its set when the set of its parent changes.
        /// </summary>
        public virtual bool IsLockedToCurrentAssociation
        {
            get => isLockedToCurrentAssociation;
            set => SetProperty(ref isLockedToCurrentAssociation, value);
        }

        /// <summary>
        /// The window's tab icon (the tag of its set).
        /// </summary>
        public ImageSource ImageSource
        {
            get => imageSource;
            set => SetProperty(ref imageSource, value);
        }

        /// <summary>
        /// The colour of the tag icon of a window that is associated with no set.
        /// </summary>
        protected static readonly AtlasColor DefaultIconImageColor = AtlasColors.White;

        protected ILogger Logger { get; }

        protected ISignalBus SignalBus { get; }

        protected ISessionService SessionService { get; }

        protected IContextMenuManager ContextMenuManager { get; }

        public void Initialise()
        {
            ProcessModel();
            OnInitialised();
        }

        public virtual bool ShouldCloseWithChildren()
        {
            return true;
        }

        /// <summary>
        /// Whether the window with the identity is one of this window's children (at any depth); a window
        /// without children has none.
        /// </summary>
        public virtual bool SelectedIsDescendant(string identity)
        {
            return false;
        }

        /// <summary>
        /// Builds the window's children from its model; the base has none to build and ends the busy state.
        /// </summary>
        public virtual void LoadModel()
        {
            IsBusy = false;
        }

        /// <summary>
        /// The window's set association menu: an entry for each loaded set and one for no set (each running
        /// <see cref="OnContainerChangedCommand"/>), and, when asked, the entry that locks the window to its set.
        /// </summary>
        protected List<IContextMenuItemViewModel> BuildContextMenuItemsForSession(bool addLockItem)
        {
            var items = new List<IContextMenuItemViewModel>();
            foreach (var set in SessionService.CompositeSessionContainerControllers.OrderBy(s => s.SetNumber))
            {
                var identifier = set.InstanceIdentifier;
                items.Add(ContextMenuManager.CreateMenuItem(set.DisplayName, GetChangeContainerShortcutText(), false,
                    new DelegateCommand(() => OnContainerChangedCommand(identifier))));
            }

            items.Add(ContextMenuManager.CreateMenuItem("No Association", GetNoAssociationContainerShortcutText(), false,
                new DelegateCommand(() => OnContainerChangedCommand(CompositeSessionContainerIdentifier.Empty))));
            if (addLockItem)
            {
                items.Add(ContextMenuManager.CreateMenuSeparator());
                items.Add(ContextMenuManager.CreateMenuItem("Lock to Association", null, IsLockedToCurrentAssociation,
                    new DelegateCommand(OnToggleLockedToAssociationCommand), isCheckable: true));
            }

            return items;
        }

        /// <summary>
        /// The gesture text of the "change set" entries of the window's menu.
        /// </summary>
        protected virtual string GetChangeContainerShortcutText()
        {
            return string.Empty;
        }

        /// <summary>
        /// The gesture text of the "no set" entry of the window's menu.
        /// </summary>
        protected virtual string GetNoAssociationContainerShortcutText()
        {
            return string.Empty;
        }

        /// <summary>
        /// Runs when the user picked another set for the window.
        /// </summary>
        protected virtual void OnContainerChangedCommand(CompositeSessionContainerIdentifier instanceIdentifier)
        {
            Logger.Debug($"{Title}: set {instanceIdentifier} picked");
        }

        /// <summary>
        /// Runs when the user locks or unlocks the window's set: the base toggles the lock.
        /// </summary>
        protected virtual void OnToggleLockedToAssociationCommand()
        {
            IsLockedToCurrentAssociation = !IsLockedToCurrentAssociation;
        }

        /// <summary>
        /// Shows the set's colour as the window's tag icon (with a lock when locked to the set).
        /// </summary>
        protected virtual void SetIcon(AtlasColor color)
        {
            ImageSource = IsLockedToCurrentAssociation ? IconGenerator.CreateSessionLockTagIcon(color) : IconGenerator.CreateSessionTagIcon(color);
        }

        /// <summary>
        /// Takes the scope identity (identity, parent identity and model type) and, when none is set yet, the
        /// title from the model; a view model without such a model is known by its instance identifier.
        /// </summary>
        protected virtual void ProcessModel()
        {
            string identity;
            string parentIdentity;
            string modelTitle;
            switch (Model)
            {
                case DisplayContainer displayContainer:
                    identity = displayContainer.Identity;
                    parentIdentity = displayContainer.ParentIdentity;
                    modelTitle = displayContainer.Title;
                    break;
                case ToolWindow toolWindow:
                    identity = toolWindow.Identity;
                    parentIdentity = toolWindow.ParentIdentity;
                    modelTitle = toolWindow.Title;
                    break;
                default:
                    identity = InstanceIdentifier.ToString();
                    parentIdentity = null;
                    modelTitle = null;
                    break;
            }

            ScopeIdentity = new ScopeIdentity(identity)
            {
                ParentIdentity = parentIdentity,
                TypeName = Model?.GetType().Name ?? GetType().Name,
                ClonedIdentity = (Model as Display)?.GetValue<string>(Display.ClonedIdentityName)
            };

            if (Title == null)
            {
                Title = modelTitle;
            }
        }

        /// <summary>
        /// Runs once initialised: announces the scope identity to bindings.
        /// </summary>
        protected virtual void OnInitialised()
        {
            OnPropertyChanged(nameof(ScopeIdentity));
        }

        /// <summary>
        /// Runs when <see cref="ShouldRetrieveData"/> changed: notifies it; an override that starts or stops
        /// data retrieval calls the base first.
        /// </summary>
        protected virtual void NotifyShouldRetrieveDataChanged()
        {
            OnPropertyChanged(nameof(ShouldRetrieveData));
        }

        protected virtual void OnIsSelectedChanged()
        {
            OnPropertyChanged(nameof(IsSelected));
        }

        /// <summary>
        /// Subscribes to a signal for the life of the view model.
        /// </summary>
        protected void Subscribe<TSignal>(Action<TSignal> handler)
        {
            signalSubscriptions.Add(SignalBus.Subscribe(handler));
        }

        protected override void OnDisposeManagedResources()
        {
            foreach (var subscription in signalSubscriptions)
            {
                subscription.Dispose();
            }

            signalSubscriptions.Clear();
            base.OnDisposeManagedResources();
        }
    }
}
