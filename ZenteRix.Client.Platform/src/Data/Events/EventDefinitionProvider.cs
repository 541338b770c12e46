using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Client.Platform.Data.Events
{
    /// <summary>
    /// <see cref="IEventDefinitionProvider"/>: the event definitions of every loaded composite session (the first of an
    /// identifier wins), changed whenever a composite session is loaded, unloaded or its sessions change.
    /// </summary>
    public sealed class EventDefinitionProvider : IEventDefinitionProvider, IDisposable
    {
        private readonly ISessionService sessionService;

        public EventDefinitionProvider(ISessionService sessionService)
        {
            this.sessionService = sessionService;
            // One handler serves all three events. Nothing is cached, so subscribers ask
            // GetAllEventDefinitions again.
            sessionService.CompositeSessionLoaded += OnCompositeSessionsChanged;
            sessionService.CompositeSessionUnloaded += OnCompositeSessionsChanged;
            sessionService.CompositeSessionParametersChanged += OnCompositeSessionsChanged;
        }

        public event EventHandler EventDefinitionsChanged;

        public IReadOnlyDictionary<int, IEventDefinition> GetAllEventDefinitions()
        {
            // Worked out on each call. GroupBy keeps the first definition of an identifier, in
            // container and session order, so a duplicate identifier never makes ToDictionary
            // throw.
            return sessionService.CompositeSessionContainerControllers.SelectMany(c => c.CompositeSessions).SelectMany(s => s.EventDefinitions)
                .GroupBy(d => d.EventDefinitionId).ToDictionary(g => g.Key, g => g.First());
        }

        public void Dispose()
        {
            sessionService.CompositeSessionLoaded -= OnCompositeSessionsChanged;
            sessionService.CompositeSessionUnloaded -= OnCompositeSessionsChanged;
            sessionService.CompositeSessionParametersChanged -= OnCompositeSessionsChanged;
        }

        private void OnCompositeSessionsChanged(object sender, EventArgs e)
        {
            EventDefinitionsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
