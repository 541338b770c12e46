using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Autofac;
using Autofac.Core;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Initialisation;
using ZenteRix.Api.Plugins;

namespace ZenteRix.Tests.ZenteRixApi
{
    /// <summary>
    /// Every probe plug-in shares this interface, so the tests can register and list them together.
    /// </summary>
    public interface IProbePlugin : IAtlasPlugin
    {
    }

    /// <summary>
    /// A plug-in as the plug-ins are written: described by its assembly, registered by its module.
    /// </summary>
    public sealed class ProbePlugin : AtlasAssemblyPluginBase, IProbePlugin
    {
        public ProbePlugin(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider)
            : base(pluginVersion, assemblyInfoProvider)
        {
        }
    }

    /// <summary>
    /// A plug-in gated by a licence option, as the licensed plug-ins are written.
    /// </summary>
    public sealed class GatedProbePlugin : AtlasLicencedPluginBase, IProbePlugin
    {
        public GatedProbePlugin(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, ILicenceService licenceService)
            : base(pluginVersion, assemblyInfoProvider, licenceService, "Probe")
        {
        }

        public bool Registered { get; private set; }

        public override void Initialise()
        {
            // The base call runs first. Registered is set only if the base returns.
            base.Initialise();
            Registered = true;
        }
    }

    /// <summary>
    /// Two plug-ins of one interface, each counting its initialisations.
    /// </summary>
    public sealed class FirstCountingProbePlugin : AtlasAssemblyPluginBase, IProbePlugin
    {
        public FirstCountingProbePlugin(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider)
            : base(pluginVersion, assemblyInfoProvider)
        {
        }

        public int Initialisations { get; private set; }

        public override void Initialise()
        {
            base.Initialise();
            // The counter shows whether a plug-in that is resolvable as both IProbePlugin and
            // itself is initialised more than once.
            Initialisations++;
        }
    }

    public sealed class SecondCountingProbePlugin : AtlasAssemblyPluginBase, IProbePlugin
    {
        public SecondCountingProbePlugin(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider)
            : base(pluginVersion, assemblyInfoProvider)
        {
        }

        public int Initialisations { get; private set; }

        public override void Initialise()
        {
            base.Initialise();
            Initialisations++;
        }
    }

    /// <summary>
    /// A licensed plug-in whose Initialise does not call the base, as 037's does.
    /// </summary>
    public sealed class BaseSkippingGatedProbePlugin : AtlasLicencedPluginBase, IProbePlugin
    {
        public BaseSkippingGatedProbePlugin(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, ILicenceService licenceService)
            : base(pluginVersion, assemblyInfoProvider, licenceService, "Probe")
        {
        }

        public bool Registered { get; private set; }

        public override void Initialise()
        {
            // The base is never called, so any gate in the base never runs here. The test still
            // expects Registered to stay false and the plug-in to be left out, so the bootstrapper
            // must not call Initialise on it without a licence.
            Registered = true;
        }
    }

    /// <summary>
    /// The MEF export of IModule is how the module in a plug-in assembly is found in the scanned
    /// folder.
    /// </summary>
    [Export(typeof(IModule))]
    public sealed class ProbePluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ProbePlugin, IProbePlugin>();
        }
    }

    public class BootstrapperTests
    {
        private sealed class TestBootstrapper : Bootstrapper
        {
            private readonly string pluginDirectory;
            private readonly Action<ContainerBuilder> registerSingletons;

            public TestBootstrapper(string pluginDirectory, Action<ContainerBuilder> registerSingletons = null)
            {
                this.pluginDirectory = pluginDirectory;
                this.registerSingletons = registerSingletons;
            }

            /// <summary>
            /// Each test points the bootstrapper at its own folder, so only that folder is scanned.
            /// </summary>
            protected override string PluginDirectory => pluginDirectory;

            protected override void OnRegisterSingletons(ContainerBuilder containerBuilder)
            {
                // The base registrations come first. Autofac resolves the last registration of a
                // service by default, so the test's registrations sit on top of the defaults.
                base.OnRegisterSingletons(containerBuilder);
                registerSingletons?.Invoke(containerBuilder);
            }
        }

        private static string NewFolder()
        {
            // A unique folder per call, so concurrent tests never scan each other's files.
            var folder = Path.Combine(Path.GetTempPath(), "zenterix-api-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void Run_RegistersTheExportedModuleOfAPluginAssemblyInTheFolderAndInitialisesItsPlugin()
        {
            var withPlugin = NewFolder();
            var empty = NewFolder();
            try
            {
                // The plug-in assembly: this test assembly, under a plug-in assembly name.
                File.Copy(typeof(ProbePluginModule).Assembly.Location, Path.Combine(withPlugin, "ZenteRix.Plugins.Probe.dll"));

                var bootstrapper = new TestBootstrapper(withPlugin);
                bootstrapper.Run(true);

                Assert.True(bootstrapper.Container.IsRegistered<IProbePlugin>());
                var plugin = Assert.Single(bootstrapper.Container.Resolve<IAtlasPluginManager>().GetAllPluginsOfType<ProbePlugin>());
                Assert.NotNull(plugin.Name);

                // The same assembly is already loaded in this process, yet an empty folder
                // registers nothing. The registration comes from the folder scan alone.
                var withoutPlugins = new TestBootstrapper(empty);
                withoutPlugins.Run(true);
                Assert.False(withoutPlugins.Container.IsRegistered<IProbePlugin>());
            }
            finally
            {
                Directory.Delete(withPlugin, true);
                Directory.Delete(empty, true);
            }
        }

        [Fact]
        public void Run_LeavesALicenceGatedPluginUninitialisedWithoutALicence()
        {
            var empty = NewFolder();
            try
            {
                var bootstrapper = new TestBootstrapper(empty, b =>
                {
                    // SingleInstance makes Resolve return the object the bootstrapper initialised.
                    // AsSelf lets the test resolve the concrete type. The ungated plug-in beside
                    // it shows that the others are still initialised.
                    b.RegisterType<GatedProbePlugin>().As<IProbePlugin>().AsSelf().SingleInstance();
                    b.RegisterType<ProbePlugin, IProbePlugin>();
                });
                bootstrapper.Run(true);

                // The plug-in manager's list is taken as the initialised set. The gated plug-in is
                // registered in the container but absent here.
                var initialised = bootstrapper.Container.Resolve<IAtlasPluginManager>().GetAllPluginsOfType<IAtlasPlugin>().ToList();
                Assert.Contains(initialised, p => p is ProbePlugin);
                Assert.DoesNotContain(initialised, p => p is GatedProbePlugin);
            }
            finally
            {
                Directory.Delete(empty, true);
            }
        }

        [Fact]
        public void Run_InitialisesEachPluginOfOneInterfaceOnce()
        {
            var empty = NewFolder();
            try
            {
                var bootstrapper = new TestBootstrapper(empty, b =>
                {
                    // Both types are registered as one interface and as single instances, so each
                    // counter belongs to one object across all resolves.
                    b.RegisterType<FirstCountingProbePlugin>().As<IProbePlugin>().AsSelf().SingleInstance();
                    b.RegisterType<SecondCountingProbePlugin>().As<IProbePlugin>().AsSelf().SingleInstance();
                });
                bootstrapper.Run(true);

                Assert.Equal(1, bootstrapper.Container.Resolve<FirstCountingProbePlugin>().Initialisations);
                Assert.Equal(1, bootstrapper.Container.Resolve<SecondCountingProbePlugin>().Initialisations);
                // Each plug-in is listed once, giving 2 in total.
                Assert.Equal(2, bootstrapper.Container.Resolve<IAtlasPluginManager>().GetAllPluginsOfType<IProbePlugin>().Count());
            }
            finally
            {
                Directory.Delete(empty, true);
            }
        }

        [Fact]
        public void Run_LeavesOutALicensedPluginWhoseInitialiseSkipsTheBaseWithoutALicence()
        {
            var empty = NewFolder();
            try
            {
                var bootstrapper = new TestBootstrapper(empty, b => b.RegisterType<BaseSkippingGatedProbePlugin>().As<IProbePlugin>().AsSelf().SingleInstance());
                bootstrapper.Run(true);

                Assert.False(bootstrapper.Container.Resolve<BaseSkippingGatedProbePlugin>().Registered);
                Assert.Empty(bootstrapper.Container.Resolve<IAtlasPluginManager>().GetAllPluginsOfType<BaseSkippingGatedProbePlugin>());
            }
            finally
            {
                Directory.Delete(empty, true);
            }
        }
    }
}
