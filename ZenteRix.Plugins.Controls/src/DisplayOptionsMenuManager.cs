using System;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Plugins.Controls.Interfaces;

namespace ZenteRix.Plugins.Controls
{
    /// <summary>
    /// <see cref="IDisplayOptionsMenuManager"/>: a "Display Options" menu whose entry opens the active display's properties.
    /// </summary>
    public sealed class DisplayOptionsMenuManager : IDisplayOptionsMenuManager
    {
        private static readonly Guid DisplayPropertiesMenuItemIdentifier = new Guid("6C0F3B52-4F0E-4D34-9B0B-2E6B7C1D5A11");
        private readonly IMenuRegistry menuRegistry;
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly IDisplayPropertiesController displayPropertiesController;
        private bool initialised;

        public DisplayOptionsMenuManager(IMenuRegistry menuRegistry, IActiveDisplayManager activeDisplayManager,
            IDisplayPropertiesController displayPropertiesController)
        {
            this.menuRegistry = menuRegistry;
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
            menuRegistry.Register(DisplayPropertiesMenuItemIdentifier, command, "F4", true, false, 0, "Display Options", "Display Properties");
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
