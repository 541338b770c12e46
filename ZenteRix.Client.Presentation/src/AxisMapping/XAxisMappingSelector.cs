using System;
using System.Collections.Concurrent;
using System.Linq;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Presentation.AxisMapping;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Client.Presentation.AxisMapping
{
    /// <summary>
    /// <see cref="IXAxisMappingSelector"/>: the displays that draw against an x-axis mapping register by their scope; a
    /// cycle moves the display to the controller's next mapping and gives it too to the other displays of its page or
    /// workbook. A display's page is the parent of its current scope (a display moved to another page gets a new scope).
    /// </summary>
    public sealed class XAxisMappingSelector : IXAxisMappingSelector
    {
        private readonly ConcurrentDictionary<string, (IScopeIdentity Scope, IXAxisMappingConsumer Consumer)> displays =
            new ConcurrentDictionary<string, (IScopeIdentity Scope, IXAxisMappingConsumer Consumer)>();
        private readonly IXAxisMappingsController xAxisMappingsController;

        public XAxisMappingSelector(IXAxisMappingsController xAxisMappingsController)
        {
            this.xAxisMappingsController = xAxisMappingsController;
        }

        public void RegisterDisplay(IScopeIdentity scopeIdentity, IXAxisMappingConsumer consumer)
        {
            displays[scopeIdentity.Identity] = (scopeIdentity, consumer);
        }

        public void UnregisterDisplay(IScopeIdentity scopeIdentity)
        {
            displays.TryRemove(scopeIdentity.Identity, out _);
        }

        public void CycleXAxisMappingForDisplay(IScopeIdentity scopeIdentity)
        {
            Cycle(scopeIdentity, d => d.Scope.Identity == scopeIdentity.Identity);
        }

        public void CycleXAxisMappingForPage(IScopeIdentity scopeIdentity, string pageIdentity)
        {
            Cycle(scopeIdentity, d => d.Scope.Identity == scopeIdentity.Identity
                                      || ((d.Consumer as IScopedActiveViewModel)?.ScopeIdentity ?? d.Scope).ParentIdentity == pageIdentity);
        }

        public void CycleXAxisMappingForWorkbook(IScopeIdentity scopeIdentity)
        {
            Cycle(scopeIdentity, d => true);
        }

        private void Cycle(IScopeIdentity scopeIdentity, Func<(IScopeIdentity Scope, IXAxisMappingConsumer Consumer), bool> appliesTo)
        {
            if (!displays.TryGetValue(scopeIdentity.Identity, out var display))
            {
                return;
            }

            var next = xAxisMappingsController.GetNextXAxisMapping(display.Consumer.XAxisMappingAdapter);
            foreach (var target in displays.Values.Where(appliesTo))
            {
                target.Consumer.SetXAxisMapping(next);
            }
        }
    }
}
