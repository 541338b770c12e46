using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Toolbar;
using ZenteRix.Platform.Presentation.Wpf.Properties;

namespace ZenteRix.Client.Presentation.Displays
{
    /// <summary>
    /// <see cref="IDisplayRegistry"/>: one registration a display type, to which the view and menu
    /// registrations are added in any order; a later registration of a part replaces the earlier one. The properties
    /// view model types are kept by display type for the properties controllers. A menu registration adds the
    /// display type to the host's "File / New / Display" menu, and a visible toolbar registration a button to the "Displays"
    /// toolbar; either asks the active page to add the display.
    /// </summary>
    public sealed class DisplayRegistry : IDisplayRegistry
    {
        private readonly ConcurrentDictionary<string, DisplayRegistration> registrations = new ConcurrentDictionary<string, DisplayRegistration>();
        private readonly ConcurrentDictionary<string, Type> displayPropertiesTypes = new ConcurrentDictionary<string, Type>();
        private readonly ConcurrentDictionary<string, Type> parameterPropertiesTypes = new ConcurrentDictionary<string, Type>();
        private const string DisplaysToolbarName = "Displays";
        private readonly IMenuRegistry menuRegistry;
        private readonly IToolbarRegistry toolbarRegistry;
        private readonly ISignalBus signalBus;

        public DisplayRegistry(IMenuRegistry menuRegistry, IToolbarRegistry toolbarRegistry, ISignalBus signalBus)
        {
            this.menuRegistry = menuRegistry;
            this.toolbarRegistry = toolbarRegistry;
            this.signalBus = signalBus;
        }

        public void Register<TView, TViewModel>(string displayType)
        {
            Update(displayType, r =>
            {
                r.ViewType = typeof(TView);
                r.ViewModelType = typeof(TViewModel);
            });
        }

        public void RegisterMenu(string displayType, string name, string description, string iconUri)
        {
            Update(displayType, r => r.MenuRegistration = new DisplayCommandRegistration(name, description, iconUri));
            menuRegistry.Register(Guid.NewGuid(), AddDisplayCommand(displayType), 0,
                PresentationResources.MenuFile, PresentationResources.MenuFileNew, PresentationResources.MenuFileNewDisplay, name);
        }

        public void RegisterToolbar(string displayType, string name, string description, string iconUri, bool visible)
        {
            if (visible)
            {
                toolbarRegistry.Register(Guid.NewGuid(), AddDisplayCommand(displayType), new Uri(iconUri), DisplaysToolbarName, name, description);
            }
        }

        public void RegisterDisplayProperties<TPropertiesViewModel>(string displayType)
        {
            displayPropertiesTypes[displayType] = typeof(TPropertiesViewModel);
        }

        public void RegisterParameterProperties<TPropertiesViewModel>(string displayType)
        {
            parameterPropertiesTypes[displayType] = typeof(TPropertiesViewModel);
        }

        public void RegisterCapabilities(string displayType, DisplayCapabilities capabilities)
        {
            Update(displayType, r => r.Capabilities = capabilities);
        }

        /// <summary>
        /// The display properties view model type registered for the display type; null when there is none.
        /// </summary>
        public Type GetDisplayPropertiesType(string displayType)
        {
            return displayType != null && displayPropertiesTypes.TryGetValue(displayType, out var type) ? type : null;
        }

        /// <summary>
        /// The parameter properties view model type registered for the display type; null when there is none.
        /// </summary>
        public Type GetParameterPropertiesType(string displayType)
        {
            return displayType != null && parameterPropertiesTypes.TryGetValue(displayType, out var type) ? type : null;
        }

        public IDisplayRegistration GetRegistration(string displayType)
        {
            return displayType != null && registrations.TryGetValue(displayType, out var registration) ? registration : null;
        }

        public IEnumerable<IDisplayRegistration> GetAllRegistrations()
        {
            return registrations.Values.Cast<IDisplayRegistration>().ToList();
        }

        private DelegateCommand AddDisplayCommand(string displayType)
        {
            return new DelegateCommand(() => signalBus.Send(new AddDisplay(new AddDisplayArgs(displayType, string.Empty))));
        }

        private void Update(string displayType, Action<DisplayRegistration> update)
        {
            var registration = registrations.GetOrAdd(displayType, t => new DisplayRegistration(t, null, null));
            lock (registration)
            {
                update(registration);
            }
        }
    }
}
