using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Autofac.Core;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Signals;

namespace ZenteRix.Api.Plugins
{
    /// <summary>
    /// Plug-ins register themselves under a plug-in interface (IAtlasDisplayPlugin, ...) that derives from
    /// <see cref="IAtlasPlugin"/>. The manager resolves every such registration, initialises the plug-ins in
    /// registration order and keeps those whose Initialise succeeded; a plug-in that throws (an unlicensed
    /// one, for example) is logged and left out.
    /// </summary>
    public sealed class AtlasPluginManager : IAtlasPluginManager
    {
        private const string DisplayPluginServiceName = "IAtlasDisplayPlugin";
        private readonly ILifetimeScope lifetimeScope;
        private readonly ILogger logger;
        private readonly ILicenceService licenceService;
        private readonly List<AtlasPluginGroup> groups = new List<AtlasPluginGroup>();

        public AtlasPluginManager(ILifetimeScope lifetimeScope, ILogger logger, ILicenceService licenceService)
        {
            this.lifetimeScope = lifetimeScope;
            this.logger = logger;
            this.licenceService = licenceService;
        }

        public void InitialisePlugins()
        {
            groups.Clear();

            var pluginServices = lifetimeScope.ComponentRegistry.Registrations
                .SelectMany(r => r.Services.OfType<TypedService>().Select(s => new { Registration = r, Service = s, s.ServiceType }))
                .Where(x => typeof(IAtlasPlugin).IsAssignableFrom(x.ServiceType))
                .GroupBy(x => x.Registration.Id)
                .Select(g => g.First());

            var initialised = new List<(Type ServiceType, IAtlasPlugin Plugin)>();
            foreach (var pluginService in pluginServices)
            {
                IAtlasPlugin plugin;
                try
                {
                    // Each registration itself: resolving the interface would give its last registration only.
                    var serviceRegistration = lifetimeScope.ComponentRegistry.ServiceRegistrationsFor(pluginService.Service)
                                                           .First(s => s.Registration == pluginService.Registration);
                    plugin = (IAtlasPlugin)lifetimeScope.ResolveComponent(
                        new ResolveRequest(pluginService.Service, serviceRegistration, Enumerable.Empty<Parameter>()));
                }
                catch (DependencyResolutionException ex)
                {
                    logger.Error($"Unable to create plugin {pluginService.ServiceType.Name}", ex);
                    continue;
                }

                // The licence option holds whether or not the plug-in's Initialise calls the base.
                if (plugin is AtlasLicencedPluginBase licenced && !licenceService.ValidateLicenceOption(licenced.LicenceOption))
                {
                    logger.Error($"Plugin {plugin.GetType().FullName} is not licensed (option '{licenced.LicenceOption}')");
                    continue;
                }

                try
                {
                    plugin.Initialise();
                    initialised.Add((pluginService.ServiceType, plugin));
                }
                catch (Exception ex)
                {
                    logger.Error($"Plugin {plugin.GetType().FullName} did not initialise", ex);
                }
            }

            groups.AddRange(initialised.GroupBy(p => p.ServiceType)
                                       .Select(g => new AtlasPluginGroup(g.Key.Name, g.Select(p => p.Plugin).ToList())));

            // The display plug-ins (registered as IAtlasDisplayPlugin) are reported once all plug-ins are initialised,
            // so that the plug-ins that extend the displays find them all.
            if (lifetimeScope.TryResolve<ISignalBus>(out var signalBus))
            {
                foreach (var plugin in initialised.Where(p => p.ServiceType.Name == DisplayPluginServiceName).Select(p => p.Plugin))
                {
                    signalBus.Send(new DisplayPluginInitialised(plugin));
                }
            }

            // X-axis mapping plug-ins register their mapping types once initialised.
            if (lifetimeScope.TryResolve<IXAxisMappingRegister>(out var xAxisMappingRegister))
            {
                foreach (var plugin in initialised.Select(p => p.Plugin).OfType<IAtlasXAxisMappingPlugin>().Distinct())
                {
                    plugin.RegisterXAxisMapping(xAxisMappingRegister);
                }
            }
        }

        public IEnumerable<IAtlasPluginGroup> GetAllPluginGroups()
        {
            return groups.ToList();
        }

        public IEnumerable<T> GetAllPluginsOfType<T>()
        {
            return groups.SelectMany(g => g.AtlasPlugins).OfType<T>().Distinct().ToList();
        }

        public IEnumerable<IAtlasPlugin> GetEnabledPlugins(string groupName)
        {
            return groups.Where(g => GroupKey(g.Name).EndsWith(groupName, StringComparison.Ordinal))
                         .SelectMany(g => g.AtlasPlugins)
                         .Distinct()
                         .ToList();
        }

        public IEnumerable<T> GetEnabledPluginsOfType<T>()
        {
            return GetAllPluginsOfType<T>();
        }

        /// <summary>
        /// The group's interface name without its leading "I" and trailing "Plugin".
        /// </summary>
        private static string GroupKey(string interfaceName)
        {
            var key = interfaceName.StartsWith("I", StringComparison.Ordinal) ? interfaceName.Substring(1) : interfaceName;
            return key.EndsWith("Plugin", StringComparison.Ordinal) ? key.Substring(0, key.Length - "Plugin".Length) : key;
        }
    }
}
