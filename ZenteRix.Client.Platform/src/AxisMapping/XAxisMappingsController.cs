using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Signals;

namespace ZenteRix.Client.Platform.AxisMapping
{
    /// <summary>
    /// <see cref="IXAxisMappingsController"/>: the time axis, and the workbook's mappings, each made (a new mapping of
    /// the type a plug-in registered under the model's "RegistrationUniqueId") with the model's "ParameterIdentifier"
    /// as its first input and listed under the model's "Name".
    /// </summary>
    public sealed class XAxisMappingsController : IXAxisMappingsController
    {
        private readonly ILifetimeScope lifetimeScope;
        private readonly IXAxisMappingRegister xAxisMappingRegister;
        private readonly IPdaService pdaService;
        private readonly ISignalBus signalBus;
        private readonly ILogger logger;
        private readonly object sync = new object();
        /// <summary>
        /// Only ever replaced whole, never changed in place, so a list taken under the lock stays
        /// consistent after the lock is released.
        /// </summary>
        private List<XAxisMappingAdapter> mappings = new List<XAxisMappingAdapter>();

        public XAxisMappingsController(ILifetimeScope lifetimeScope, IXAxisMappingRegister xAxisMappingRegister, IPdaService pdaService, ISignalBus signalBus,
            ILogger logger)
        {
            this.lifetimeScope = lifetimeScope;
            this.xAxisMappingRegister = xAxisMappingRegister;
            this.pdaService = pdaService;
            this.signalBus = signalBus;
            this.logger = logger;
        }

        public IXAxisMappingAdapter DefaultXAxisMapping { get; } = new XAxisMappingAdapter(TimeXAxisMappingInstance.Name, null);

        /// <summary>
        /// The time axis first, then the workbook's mappings.
        /// </summary>
        public IReadOnlyList<IXAxisMappingAdapter> XAxisMappings
        {
            get
            {
                lock (sync)
                {
                    // Copied into a new list so callers never see a later swap partway through.
                    return new[] { DefaultXAxisMapping }.Concat(mappings).ToList();
                }
            }
        }

        public IXAxisMappingAdapter GetNextXAxisMapping(IXAxisMappingAdapter xAxisMapping)
        {
            var all = XAxisMappings.ToList();
            // Wraps from the last mapping back to the time axis, e.g. three entries at index 2
            // gives (2 + 1) % 3 = 0. An adapter not in the list gives IndexOf -1, so the time axis
            // comes back.
            return all[(all.IndexOf(xAxisMapping) + 1) % all.Count];
        }

        public void LoadMappingsFromModel(IEnumerable<XAxisMapping> models)
        {
            var registrations = xAxisMappingRegister.Registrations;
            var loaded = new List<XAxisMappingAdapter>();
            foreach (var model in models)
            {
                var registration = registrations.FirstOrDefault(r => r.Identifier == model.GetValue<Guid>("RegistrationUniqueId"));
                if (registration == null)
                {
                    // An unregistered type drops only that mapping; the rest still load.
                    logger.Warning($"No x-axis mapping type is registered for the mapping {model.GetValue<string>("Name")}.");
                    continue;
                }

                var mapping = (IXAxisMapping)lifetimeScope.Resolve(registration.MappingType);
                // Only the first parameter input takes the stored identifier; a mapping with no
                // parameter inputs keeps its own.
                if (model.TryGetValue<string>("ParameterIdentifier", out var parameterIdentifier) && mapping.ParameterInputs.Count > 0)
                {
                    mapping.ParameterInputs[0].ParameterIdentifier = parameterIdentifier;
                }

                loaded.Add(new XAxisMappingAdapter(model.GetValue("Name", registration.Name), mapping));
            }

            List<XAxisMappingAdapter> previous;
            // Built outside the lock and swapped in under it, so readers see the old list or the
            // new one, never a half-built one.
            lock (sync)
            {
                previous = mappings;
                mappings = loaded;
            }

            // Disposal happens after the swap and outside the lock, so XAxisMappings no longer
            // hands these mappings out.
            foreach (var disposable in previous.Select(m => m.Mapping).OfType<IDisposable>())
            {
                disposable.Dispose();
            }

            // Sent after the swap so listeners that read XAxisMappings get the new list.
            signalBus.Send(new XAxisMappingsUpdated());
        }

        public IXAxisMappingInstance GetXAxisMappingInstanceFor(IXAxisMappingAdapter xAxisMapping, ICompositeSessionContainerController compositeSessionContainerController)
        {
            // The time axis adapter has no mapping, and adapters of other types give null here;
            // both get a time instance.
            var mapping = (xAxisMapping as XAxisMappingAdapter)?.Mapping;
            return mapping == null
                ? new TimeXAxisMappingInstance(compositeSessionContainerController)
                : new XAxisMappingInstance(xAxisMapping.Name, mapping, compositeSessionContainerController, pdaService);
        }
    }
}
