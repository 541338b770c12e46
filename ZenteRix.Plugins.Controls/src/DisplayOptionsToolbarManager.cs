using System;
using System.Windows.Input;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Toolbar;
using ZenteRix.Plugins.Controls.Interfaces;

namespace ZenteRix.Plugins.Controls
{
    /// <summary>
    /// <see cref="IDisplayOptionsToolbarManager"/>: a "Display Options" toolbar button that opens the active display's properties.
    /// </summary>
    public sealed class DisplayOptionsToolbarManager : DisplayOptionsManagerBase, IDisplayOptionsToolbarManager
    {
        /// <summary>
        /// A fixed identifier, so the same toolbar item is addressed on every run. Changing it
        /// makes it a different item.
        /// </summary>
        private static readonly Guid DisplayPropertiesToolbarItemIdentifier = new Guid("0D7C5E2A-31B4-4F6B-8A57-9C2E1F4B7D22");
        private readonly IToolbarRegistry toolbarRegistry;

        public DisplayOptionsToolbarManager(IToolbarRegistry toolbarRegistry, IActiveDisplayManager activeDisplayManager,
            IDisplayPropertiesController displayPropertiesController) : base(activeDisplayManager, displayPropertiesController)
        {
            this.toolbarRegistry = toolbarRegistry;
        }

        protected override void Register(ICommand command)
        {
            // The tooltip names F4, the key given to the menu entry, so change both together.
            toolbarRegistry.Register(DisplayPropertiesToolbarItemIdentifier, command, null, "Display Options", "Display Properties",
                "Shows the properties of the active display (F4)");
        }
    }
}
