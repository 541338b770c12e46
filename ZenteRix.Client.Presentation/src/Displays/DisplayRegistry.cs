using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Client.Presentation.Displays
{
    /// <summary>
    /// <see cref="IDisplayRegistry"/>: one registration a display type, to which the view and menu
    /// registrations are added in any order; a later registration of a part replaces the earlier one.
    /// </summary>
    public sealed class DisplayRegistry : IDisplayRegistry
    {
        private readonly ConcurrentDictionary<string, DisplayRegistration> registrations = new ConcurrentDictionary<string, DisplayRegistration>();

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

        // Nothing reads the toolbar and properties registrations yet: they are accepted and not kept.
        public void RegisterToolbar(string displayType, string name, string description, string iconUri, bool isHidden)
        {
        }

        public void RegisterDisplayProperties<TPropertiesViewModel>(string displayType)
        {
        }

        public void RegisterParameterProperties<TPropertiesViewModel>(string displayType)
        {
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
