using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Host.Interfaces.Presentation;
using ToolWindow = ZenteRix.Api.Model.ToolWindow;

namespace ZenteRix.Host.ViewModels
{
    /// <summary>
    /// A plug-in's tool window in the docking layout: its content view, docked side and width. Only the
    /// dock site closes a tool window (the user closing it sets IsOpen to false), so a close is the user's.
    /// </summary>
    internal sealed class ToolWindowViewModel : ScopedActiveViewModelBase, IToolWindowViewModel
    {
        private bool closedByUser;
        private object content;
        private Position dockPosition;
        private int width;

        public ToolWindowViewModel(ToolWindow toolWindow, ILogger logger, ISignalBus signalBus, ISessionService sessionService,
            IContextMenuManager contextMenuManager)
            : base(logger, signalBus, sessionService, contextMenuManager)
        {
            SetModel(toolWindow);
        }

        public bool ClosedByUser
        {
            get => closedByUser;
            private set => SetProperty(ref closedByUser, value);
        }

        public object Content
        {
            get => content;
            set => SetProperty(ref content, value);
        }

        public Position DockPosition
        {
            get => dockPosition;
            set => SetProperty(ref dockPosition, value);
        }

        public override bool IsOpen
        {
            get => base.IsOpen;
            set
            {
                var wasOpen = base.IsOpen;
                base.IsOpen = value;
                ClosedByUser = wasOpen && !value;
            }
        }

        public int Width
        {
            get => width;
            set => SetProperty(ref width, value);
        }
    }
}
