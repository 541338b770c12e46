/*
 * Adds the profiler to the host's Tools menu. An Autofac module registers the tool plugin and one
 * shared profiling service. When Initialise is called, the plugin builds a Tools > Profiler menu
 * in which each leaf command forwards to one service method. The plugin keeps no profiling state
 * of its own; after registration, the service enables and disables the Start, Stop and Snapshot
 * entries by addressing the same menu paths.
 */
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.Profiler.Interfaces;
using ZenteRix.Plugins.Profiler.Properties;
using System;
using System.ComponentModel.Composition;

namespace ZenteRix.Plugins.Profiler
{
    internal sealed class Plugin : AtlasPluginBase,
        IAtlasToolPlugin
    {
        private readonly IAtlasProfilingService atlasProfilingService;
        private readonly IMenuRegistry menuRegistry;

        public Plugin(IMenuRegistry menuRegistry, IAtlasProfilingService atlasProfilingService,
                        IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider)
                          : base(pluginVersion, assemblyInfoProvider)
        {
            this.menuRegistry = menuRegistry;
            this.atlasProfilingService = atlasProfilingService;
        }

        public override string DisplayName { get; protected set; }

        /// <summary>
        /// Returns the static GUID, so every instance reports the same id, and every menu
        /// registration below is tagged with it.
        /// </summary>
        public override Guid Identifier => UniqueId;

        public override string Name { get; protected set; }

        /// <summary>
        /// Both names come from the same resource title; the Register calls pass Identifier, not
        /// these names.
        /// </summary>
        public override void Initialise()
        {
            Name = Resources.Title;
            DisplayName = Resources.Title;

            RegisterMenuItems();
        }

        public void Show()
        {
            //Nothing to see here
        }

        /// <summary>
        /// Parsed once when the type initialises; a PluginId resource that is not GUID text makes
        /// the Guid constructor throw, so the first use of Plugin fails.
        /// </summary>
        private static readonly Guid UniqueId = new Guid(Resources.PluginId);

        private void RegisterMenuItems()
        {
            // Registers the Tools > Profiler parent path without a command before any deeper path
            // under it is added.
            menuRegistry.Register(Identifier, null, 400, new[] { Resources.MenuItemTools, Resources.MenuItemProfiler });
            RegisterNetCorePerformanceItems();
        }

        private void RegisterNetCorePerformanceItems()
        {
            // The Performance2 and Memory2 group entries have no command. The service toggles
            // items by path arrays, so these segment lists must match its paths exactly for its
            // enabling and disabling to reach them.
            menuRegistry.Register(Identifier, null, 0, new[] { Resources.MenuItemTools, Resources.MenuItemProfiler,
                                                                    Resources.MenuItemPerformance2 });
            menuRegistry.Register(Identifier, null, 1, new[] { Resources.MenuItemTools, Resources.MenuItemProfiler,
                                                                    Resources.MenuItemMemory2 });
            // The snapshot-folder command is registered directly under Profiler rather than inside
            // a group, and the service never disables it.
            menuRegistry.Register(Identifier, new DelegateCommand(() =>
            {
                atlasProfilingService.ViewSnapshotFolder2();
            }), string.Empty, true, false, 3,
                                    new[] { Resources.MenuItemTools, Resources.MenuItemProfiler,
                                            Resources.MenuItemViewSnapshotFolder2 });

            // Each leaf lambda only forwards to the service; status messages, threading and menu
            // toggling all happen there.
            menuRegistry.Register(Identifier, new DelegateCommand(() =>
            {
                atlasProfilingService.StartPerformanceProfiling2();
            }), string.Empty, true, false, 1, new[]
                                        {
                                            Resources.MenuItemTools, Resources.MenuItemProfiler,
                                            Resources.MenuItemPerformance2, Resources.MenuItemStartProfiling
                                        });
            // Start entries pass true in the first boolean, and Stop and Snapshot pass false; the
            // service enables Stop and Snapshot only once a run starts, so these values match the
            // idle menu.
            menuRegistry.Register(Identifier, new DelegateCommand(() =>
            {
                atlasProfilingService.StopPerformanceProfiling2();
            }), string.Empty, false, false, 2, new[]
                                        {
                                            Resources.MenuItemTools, Resources.MenuItemProfiler,
                                            Resources.MenuItemPerformance2, Resources.MenuItemStopProfiling
                                        });
            menuRegistry.Register(Identifier, new DelegateCommand(() =>
            {
                atlasProfilingService.StartMemoryProfiling2();
            }), string.Empty, true, false, 1, new[]
                                        {
                                            Resources.MenuItemTools, Resources.MenuItemProfiler,
                                            Resources.MenuItemMemory2, Resources.MenuItemStartProfiling
                                        });
            menuRegistry.Register(Identifier, new DelegateCommand(() =>
            {
                atlasProfilingService.StopMemoryProfiling2();
            }), string.Empty, false, false, 2, new[]
                                        {
                                            Resources.MenuItemTools, Resources.MenuItemProfiler,
                                            Resources.MenuItemMemory2, Resources.MenuItemStopProfiling
                                        });
            // Snapshot sits under Memory2 and starts with false like Stop; StartMemoryProfiling2
            // enables it and StopMemoryProfiling2 disables it again.
            menuRegistry.Register(Identifier, new DelegateCommand(() =>
            {
                atlasProfilingService.TakeMemorySnapshot2();
            }), string.Empty, false, false, 1, new[]
                                        {
                                            Resources.MenuItemTools, Resources.MenuItemProfiler,
                                            Resources.MenuItemMemory2, Resources.MenuItemSnapshot
                                        });
        }
    }

    /// <summary>
    /// Export lets MEF discover this Autofac module. Plugin is registered with Autofac's default
    /// per-resolve lifetime, but the service is SingleInstance, so every Plugin shares one service.
    /// </summary>
    [Export(typeof(Autofac.Core.IModule))]
    public sealed class PluginModule : Autofac.Module
    {
        protected override void Load(global::Autofac.ContainerBuilder builder)
        {
            builder.RegisterType<Plugin>().As<IAtlasToolPlugin>();
            builder.RegisterType<Services.AtlasProfilingService>().As<IAtlasProfilingService>().SingleInstance();
        }
    }
}
