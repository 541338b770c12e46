/*
 * Builds tool window view models. The logger, signal bus, session service and context menu manager
 * are received once and kept in read-only fields, and every view model this factory creates is
 * handed those same four services.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Api.Model;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Host.Interfaces.Docking;
using ZenteRix.Host.Interfaces.Presentation;
using ZenteRix.Host.ViewModels;

namespace ZenteRix.Host.Factories
{
    [ExcludeFromCodeCoverage]
    internal sealed class ToolWindowViewModelFactory : IToolWindowViewModelFactory
    {
        private readonly IContextMenuManager contextMenuManager;
        private readonly ISessionService sessionService;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;

        /// <summary>
        /// The parameter order differs from the one the view model constructor expects, so Create
        /// passes them in its own order.
        /// </summary>
        public ToolWindowViewModelFactory(ILogger logger, ISignalBus signalBus, ISessionService sessionService, IContextMenuManager contextMenuManager)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.sessionService = sessionService;
            this.contextMenuManager = contextMenuManager;
        }

        /// <summary>
        /// Returns a new view model on each call and caches nothing, so two calls with one tool
        /// window give two separate instances.
        /// </summary>
        public IToolWindowViewModel Create(ToolWindow toolWindow)
        {
            return new ToolWindowViewModel(toolWindow, logger, signalBus, sessionService, contextMenuManager);
        }
    }
}
