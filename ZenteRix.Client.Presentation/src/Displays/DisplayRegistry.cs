using System.Collections.Concurrent;
using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Client.Presentation.Displays
{
    /// <summary>
    /// <see cref="IDisplayRegistry"/>: a later registration of a display type replaces the earlier one.
    /// </summary>
    public sealed class DisplayRegistry : IDisplayRegistry
    {
        private readonly ConcurrentDictionary<string, IDisplayRegistration> registrations = new ConcurrentDictionary<string, IDisplayRegistration>();

        public void Register<TView, TViewModel>(string displayType)
        {
            registrations[displayType] = new DisplayRegistration(displayType, typeof(TView), typeof(TViewModel));
        }

        public IDisplayRegistration GetRegistration(string displayType)
        {
            return displayType != null && registrations.TryGetValue(displayType, out var registration) ? registration : null;
        }
    }
}
