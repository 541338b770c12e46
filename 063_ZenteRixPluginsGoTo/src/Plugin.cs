/*
 * Wires the Go To window into the host at start-up: Initialise registers the window with its view
 * model, then adds a menu entry, a Ctrl+G key binding and a toolbar button, then subscribes to the
 * OpenGoToWindow signal. The menu and toolbar commands do not open the window themselves. They
 * only send OpenGoToWindow on the signal bus, and the subscription made in SubscribeToSignals
 * turns that signal into an open-or-activate call on the view service.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Toolbar;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.GoTo.Signals;
using ZenteRix.Plugins.GoTo.Commands;
using ZenteRix.Plugins.GoTo.Views;
using Autofac.Core;
using ZenteRix.Plugins.GoTo.Properties;

namespace ZenteRix.Plugins.GoTo
{
    [ExcludeFromCodeCoverage]
    internal sealed class Plugin(ILogger logger, IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider,
                                 IViewService viewService, IMenuRegistry menuRegistry, IKeyActionService keyActionService, 
                                 ISignalBus signalBus, IToolbarRegistry toolbarRegistry)
        : AtlasAssemblyPluginBase(pluginVersion, assemblyInfoProvider)
    {
        private readonly ILogger logger = logger;
        private readonly IMenuRegistry menuRegistry = menuRegistry;
        private readonly IViewService viewService = viewService;
        private readonly ISignalBus signalBus = signalBus;
        private readonly IToolbarRegistry toolbarRegistry = toolbarRegistry;
        private readonly IKeyActionService keyActionService = keyActionService;

        private const string PluginInitialiseDebug = "Initialising Go To Plugin";
        private const string PluginIconPath = "pack://application:,,,/ZenteRix.Plugins.GoTo;component/Resources/Images/MetroDark/GoToIcon.png";

        /// <summary>
        /// The window is registered under GoToWindowIdentity before the subscription exists, so no
        /// signal handler can ask the view service for that identity before it is known.
        /// </summary>
        public override void Initialise()
        {
            logger.Debug(PluginInitialiseDebug);
            RegisterView();
            RegisterMenuItems();
            SubscribeToSignals();
        }

        private void RegisterMenuItems()
        {
            // The shortcut text shown with the menu item matches the Ctrl+G binding registered in
            // the next statement.
            menuRegistry.Register(Identifier, new DelegateCommand(() => signalBus.Send(new OpenGoToWindow())),
                "Ctrl + G", true, false, 122, [Resources.MenuViewTitle, Resources.GoToToolBarText]);
            keyActionService.RegisterCommand<OpenGoToCommand>(Identifier, Key.G, ModifierKeys.Control);
            //Add icon to toolbar
            toolbarRegistry.Register(Identifier, new DelegateCommand(() => signalBus.Send(new OpenGoToWindow())),
                new Uri(PluginIconPath), toolTipText: Resources.GoToToolTipText);
        }

        private void SubscribeToSignals()
        {
            // The signal payload is ignored, so every OpenGoToWindow, from the menu or the
            // toolbar, opens the window or brings an open one to the front.
            signalBus.Subscribe<OpenGoToWindow>(x => viewService.OpenOrActivateWindow(Resources.GoToWindowIdentity));
        }

        private void RegisterView() =>
            viewService.Register<GoToWindow, ViewModels.GoToWindowViewModel>(Resources.GoToWindowIdentity);
    }
}
