using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Client.Presentation.Displays
{
    /// <summary>
    /// <see cref="IDisplayRegistry"/>: one registration a display type, to which the view and menu
    /// registrations are added in any order; a later registration of a part replaces the earlier one. The properties
    /// view model types are kept by display type for the properties controllers.
    /// </summary>
    public sealed class DisplayRegistry : IDisplayRegistry
    {
        private readonly ConcurrentDictionary<string, DisplayRegistration> registrations = new ConcurrentDictionary<string, DisplayRegistration>();
        private readonly ConcurrentDictionary<string, Type> displayPropertiesTypes = new ConcurrentDictionary<string, Type>();
        private readonly ConcurrentDictionary<string, Type> parameterPropertiesTypes = new ConcurrentDictionary<string, Type>();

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
        }

        // Nothing reads the toolbar registrations yet: they are accepted and not kept.
        public void RegisterToolbar(string displayType, string name, string description, string iconUri, bool isHidden)
        {
        }

        public void RegisterDisplayProperties<TPropertiesViewModel>(string displayType)
        {
            displayPropertiesTypes[displayType] = typeof(TPropertiesViewModel);
        }

        public void RegisterParameterProperties<TPropertiesViewModel>(string displayType)
        {
            parameterPropertiesTypes[displayType] = typeof(TPropertiesViewModel);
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
