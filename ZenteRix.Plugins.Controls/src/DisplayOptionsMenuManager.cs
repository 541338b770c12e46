using System;
using System.Windows.Input;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Plugins.Controls.Interfaces;

namespace ZenteRix.Plugins.Controls
{
    /// <summary>
    /// <see cref="IDisplayOptionsMenuManager"/>: a "Display Options" menu whose entry opens the active display's properties.
    /// </summary>
    public sealed class DisplayOptionsMenuManager : DisplayOptionsManagerBase, IDisplayOptionsMenuManager
    {
        /// <summary>
        /// A fixed identifier, so the same menu item is addressed on every run. Changing it makes
        /// it a different item.
        /// </summary>
        private static readonly Guid DisplayPropertiesMenuItemIdentifier = new Guid("6C0F3B52-4F0E-4D34-9B0B-2E6B7C1D5A11");
        private readonly IMenuRegistry menuRegistry;

        public DisplayOptionsMenuManager(IMenuRegistry menuRegistry, IActiveDisplayManager activeDisplayManager,
            IDisplayPropertiesController displayPropertiesController) : base(activeDisplayManager, displayPropertiesController)
        {
            this.menuRegistry = menuRegistry;
        }

        protected override void Register(ICommand command)
        {
            // "F4" is also named in the toolbar button's tooltip, so change both together.
            menuRegistry.Register(DisplayPropertiesMenuItemIdentifier, command, "F4", true, false, 0, "Display Options", "Display Properties");
        }
    }
}
