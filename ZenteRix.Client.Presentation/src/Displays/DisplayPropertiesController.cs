using System;
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Client.Presentation.PropertiesWindows;

namespace ZenteRix.Client.Presentation.Displays
{
    /// <summary>
    /// <see cref="IDisplayPropertiesController"/>: the properties view model registered under the name (through the view
    /// registry, or the display registry for a display type) is resolved from the container, bound to the active
    /// display and shown in the display properties tool window.
    /// </summary>
    public sealed class DisplayPropertiesController : IDisplayPropertiesController
    {
        private const string Title = "Display Properties";
        private const int Width = 300;

        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly DisplayRegistry displayRegistry;
        private readonly ILifetimeScope lifetimeScope;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        private readonly IViewRegistry viewRegistry;
        private PropertiesView view;

        public DisplayPropertiesController(ILifetimeScope lifetimeScope, IViewRegistry viewRegistry, DisplayRegistry displayRegistry,
            IActiveDisplayManager activeDisplayManager, ISignalBus signalBus, ILogger logger)
        {
            this.lifetimeScope = lifetimeScope;
            this.viewRegistry = viewRegistry;
            this.displayRegistry = displayRegistry;
            this.activeDisplayManager = activeDisplayManager;
            this.signalBus = signalBus;
            this.logger = logger;
        }

        /// <summary>
        /// The properties view model registered under the name; null when none is.
        /// </summary>
        public IDisplayPropertiesViewModel GetDisplayProperties(string displayPropertiesViewName)
        {
            // The view registry is asked first. The display registry is asked only when the view
            // registry has no registration under the name, or that registration has no view model
            // interface.
            Type type = viewRegistry.GetRegistration(displayPropertiesViewName)?.ViewModelInterface ??
                        displayRegistry.GetDisplayPropertiesType(displayPropertiesViewName);
            // A type that isn't registered in the container, or resolves to something other than
            // an IDisplayPropertiesViewModel, also gives null.
            return type == null ? null : lifetimeScope.ResolveOptional(type) as IDisplayPropertiesViewModel;
        }

        public void ShowDisplayProperties(string displayPropertiesViewName, PropertyLevel propertyLevel)
        {
            var propertiesViewModel = GetDisplayProperties(displayPropertiesViewName);
            if (propertiesViewModel == null)
            {
                logger.Warning("No display properties are registered under {0}", displayPropertiesViewName);
                return;
            }

            var activeDisplay = activeDisplayManager.GetActiveDisplay();
            // With no active display, the view model keeps the display it was last bound to.
            // Rebinding is skipped when it already holds that same instance.
            if (activeDisplay != null && !ReferenceEquals(propertiesViewModel.DisplayViewModel, activeDisplay))
            {
                propertiesViewModel.SetDisplayViewModel(activeDisplay);
            }

            // One view is made on first use and reused afterwards. Each call replaces only its
            // data context.
            view ??= new PropertiesView();
            view.DataContext = PropertyItem.Create(new object[] { propertiesViewModel });
            signalBus.Send(new ShowToolWindow(new ToolWindowDetails(Guid.Empty, view, nameof(IDisplayPropertiesView), Title, Position.Right, Width)));
        }

        public void ShowDisplayProperties(string displayPropertiesViewName)
        {
            ShowDisplayProperties(displayPropertiesViewName, PropertyLevel.Display);
        }
    }
}
