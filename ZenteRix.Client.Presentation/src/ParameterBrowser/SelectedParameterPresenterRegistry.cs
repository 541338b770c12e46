using System;
using System.Collections.Concurrent;
using ZenteRix.Api.Presentation.ParameterBrowser;

namespace ZenteRix.Client.Presentation.ParameterBrowser
{
    /// <summary>
    /// <see cref="ISelectedParameterPresenterRegistry"/>: a later registration under a name replaces the earlier one.
    /// </summary>
    public sealed class SelectedParameterPresenterRegistry : ISelectedParameterPresenterRegistry
    {
        private readonly ConcurrentDictionary<string, SelectedParameterPresenterRegistration> registrations =
            new ConcurrentDictionary<string, SelectedParameterPresenterRegistration>();

        public void Register(string name, Type viewType, Type viewModelType, bool isDefault)
        {
            // The indexer overwrites, so the last registration under a name wins. A null name
            // throws here, since ConcurrentDictionary takes no null keys.
            registrations[name] = new SelectedParameterPresenterRegistration(name, viewType, viewModelType, isDefault);
        }

        public SelectedParameterPresenterRegistration GetRegistration(string name)
        {
            // A null or unknown name gives null rather than throwing.
            return name != null && registrations.TryGetValue(name, out var registration) ? registration : null;
        }
    }
}
