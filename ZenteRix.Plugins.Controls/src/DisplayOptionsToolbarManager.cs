using System;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Toolbar;
using ZenteRix.Plugins.Controls.Interfaces;

namespace ZenteRix.Plugins.Controls
{
    /// <summary>
    /// <see cref="IDisplayOptionsToolbarManager"/>: a "Display Options" toolbar button that opens the active display's properties.
    /// </summary>
    public sealed class DisplayOptionsToolbarManager : IDisplayOptionsToolbarManager
    {
        private static readonly Guid DisplayPropertiesToolbarItemIdentifier = new Guid("0D7C5E2A-31B4-4F6B-8A57-9C2E1F4B7D22");
        private readonly IToolbarRegistry toolbarRegistry;
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly IDisplayPropertiesController displayPropertiesController;
        private bool initialised;

        public DisplayOptionsToolbarManager(IToolbarRegistry toolbarRegistry, IActiveDisplayManager activeDisplayManager,
            IDisplayPropertiesController displayPropertiesController)
        {
            this.toolbarRegistry = toolbarRegistry;
            this.activeDisplayManager = activeDisplayManager;
            this.displayPropertiesController = displayPropertiesController;
        }

        public void Initialise()
        {
            if (initialised)
            {
                return;
            }

            initialised = true;
            var command = new DelegateCommand(ShowActiveDisplayProperties);
            toolbarRegistry.Register(DisplayPropertiesToolbarItemIdentifier, command, null, "Display Options", "Display Properties",
                "Shows the properties of the active display (F4)");
        }

        private void ShowActiveDisplayProperties()
        {
            var display = activeDisplayManager.GetActiveDisplay();
            if (display != null)
            {
                displayPropertiesController.ShowDisplayProperties(display.DisplayPropertiesViewName);
            }
        }
    }
}
