using System.Windows.Input;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.Controls
{
    /// <summary>
    /// A "Display Options" entry, registered once, whose command opens the active display's properties.
    /// </summary>
    public abstract class DisplayOptionsManagerBase
    {
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly IDisplayPropertiesController displayPropertiesController;
        private bool initialised;

        protected DisplayOptionsManagerBase(IActiveDisplayManager activeDisplayManager, IDisplayPropertiesController displayPropertiesController)
        {
            this.activeDisplayManager = activeDisplayManager;
            this.displayPropertiesController = displayPropertiesController;
        }

        /// <summary>
        /// Later calls return early, so each instance registers its entry once.
        /// </summary>
        public void Initialise()
        {
            if (initialised)
            {
                return;
            }

            initialised = true;
            Register(new DelegateCommand(ShowActiveDisplayProperties));
        }

        protected abstract void Register(ICommand command);

        /// <summary>
        /// With no active display, the command does nothing.
        /// </summary>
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
