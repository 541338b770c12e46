using System;
using System.Linq;
using System.Windows.Input;
using Autofac;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;

namespace ZenteRix.Client.Presentation.Input
{
    /// <summary>
    /// <see cref="IKeyActionService"/>: key commands run through the <see cref="KeyHandlingManager"/>, so that the views'
    /// preview handlers can keep a key from them (a text box being typed in, the displays without parameters keeping P).
    /// The parameter browser key (P) shows the parameter browser, and the display properties command (with the keys the
    /// key table gives it) the active display's properties, when the active display is of a registered type; a
    /// registered command runs when its key and modifiers are pressed.
    /// </summary>
    public sealed class KeyActionService : IKeyActionService
    {
        private const Key ParameterBrowserKey = Key.P;
        private const string ParameterBrowserGroupName = "ParameterBrowser";

        /// <summary>
        /// The commands of the parameter browser key and of the display properties; fixed, so that key table entries
        /// (<see cref="IKeyInputCommandInfo"/>) keep matching them. No part names a key for the display properties: they
        /// run by the keys that an entry of the key table (<see cref="DisplayPropertiesKeyInputCommandInfo"/>) gives this command.
        /// </summary>
        private static readonly Guid ParameterBrowserCommandId = new Guid("2D0C6E0B-5C57-4F0E-9B0B-7C1C5A0E64B1");
        internal static readonly Guid DisplayPropertiesCommandId = new Guid("9B5D3E61-0F0A-4B5C-8E4B-3F7A2E9C1D20");

        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly IAtlasPluginManager atlasPluginManager;
        private readonly IDisplayPropertiesController displayPropertiesController;
        private readonly KeyHandlingManager keyHandlingManager;
        private readonly IKeyHandlingService keyHandlingService;
        private readonly ILifetimeScope lifetimeScope;

        public KeyActionService(ILifetimeScope lifetimeScope, KeyHandlingManager keyHandlingManager, IActiveDisplayManager activeDisplayManager,
            IAtlasPluginManager atlasPluginManager, IDisplayPropertiesController displayPropertiesController)
        {
            this.lifetimeScope = lifetimeScope;
            this.keyHandlingManager = keyHandlingManager;
            this.activeDisplayManager = activeDisplayManager;
            this.atlasPluginManager = atlasPluginManager;
            this.displayPropertiesController = displayPropertiesController;
            keyHandlingService = keyHandlingManager.Create(Guid.Empty);
            keyHandlingManager.AddKeyBinding(ParameterBrowserCommandId, ParameterBrowserKey, ModifierKeys.None);
        }

        public void RegisterParameterBrowserKeyHandler<TViewModel>()
        {
            keyHandlingService.RegisterKeyInputHandler(ParameterBrowserCommandId, (_, _) =>
            {
                if (activeDisplayManager.GetActiveDisplay() is not TViewModel)
                {
                    return;
                }

                atlasPluginManager.GetEnabledPlugins(ParameterBrowserGroupName).OfType<IAtlasParameterBrowserPlugin>().FirstOrDefault()?.Show();
            });
        }

        public void RegisterDisplayPropertiesKeyHandler<TViewModel>()
        {
            keyHandlingService.RegisterKeyInputHandler(DisplayPropertiesCommandId, (_, _) =>
            {
                var activeDisplay = activeDisplayManager.GetActiveDisplay();
                if (activeDisplay is TViewModel)
                {
                    displayPropertiesController.ShowDisplayProperties(activeDisplay.DisplayPropertiesViewName, PropertyLevel.Display);
                }
            });
        }

        /// <summary>
        /// The command (resolved from the container when the key is pressed) runs when it can.
        /// </summary>
        public void RegisterCommand<TCommand>(Guid pluginIdentifier, Key key, ModifierKeys modifiers) where TCommand : ICommand
        {
            var commandId = Guid.NewGuid();
            keyHandlingManager.AddKeyBinding(commandId, key, modifiers);
            keyHandlingManager.Create(pluginIdentifier).RegisterKeyInputHandler(commandId, (_, _) =>
            {
                var command = lifetimeScope.Resolve<TCommand>();
                if (command.CanExecute(null))
                {
                    command.Execute(null);
                }
            });
        }
    }
}
