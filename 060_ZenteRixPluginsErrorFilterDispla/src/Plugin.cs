/*
 * Registers the error filter window and its view model with the view registry when the host
 * initialises the plugin, and later builds, hosts, shows and focuses that window on request.
 * Initialise must run before Show, because Show resolves the window by the same
 * "ErrorFilterWindow" key that Initialise registers. Name and DisplayName stay null until
 * Initialise sets them.
 */
using System;

using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Toolbar;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.ErrorFilterDisplay.Interfaces;

namespace ZenteRix.Plugins.ErrorFilterDisplay
{
    internal sealed class Plugin : AtlasPluginBase, IAtlasErrorFilterPlugin
    {
        private const string PluginName = "ErrorFilterDisplay";
        private const string PluginDescription = "Error Filter Display";

        private const string PluginInitialiseDebug = "Initialising new Error Filter Display";

        private const string PluginIconPath =
            "pack://application:,,,/ZenteRix.Plugins.ErrorDisplay;component/Resources/Images/MetroDark/ErrorDisplay16x16.png";

        /// <summary>
        /// Fixed identity that the host sees through Identifier; it is the same on every run.
        /// </summary>
        private static readonly Guid PluginGuid = new Guid("CF96E17C-FF22-4CCE-9DE1-B70145C882DC");

        private readonly ILogger logger;
        private readonly IToolbarRegistry toolbarRegistry;
        private readonly IViewFactory viewFactory;
        private readonly IViewRegistry viewRegistry;

        public Plugin(ILogger logger, IPluginVersion pluginVersion, IToolbarRegistry toolbarRegistry, IViewRegistry viewRegistry,
                      IAssemblyInfoProvider assemblyInfoProvider, IViewFactory viewFactory)
                     : base(pluginVersion, assemblyInfoProvider)
        {
            this.logger = logger;
            this.toolbarRegistry = toolbarRegistry;
            this.viewRegistry = viewRegistry;
            this.viewFactory = viewFactory;
        }

        public override string DisplayName { get; protected set; }

        public override Guid Identifier => PluginGuid;

        public override string Name { get; protected set; }

        public void Show()
        {
            // The key has to match the one passed to RegisterView in Initialise.
            var window = viewFactory.CreateView<IErrorFilterWindow>(
                "ErrorFilterWindow",
                null);

            // A null view ends the call after logging, so nothing is hosted or shown.
            if(window == null)
            {
                logger.Error("Failed to create view for the Error Filter.");
                return;
            }

            // Hosting is set up before Show and Activate, which bring the window up and give it
            // focus.
            viewRegistry.SetHostWindowOn(window);

            window.Show();
            window.Activate();
        }

        public override void Initialise()
        {
            logger.Debug(PluginInitialiseDebug);

            Name = PluginName;
            DisplayName = PluginDescription;
            viewRegistry.RegisterView("ErrorFilterWindow", typeof(IErrorFilterWindow), typeof(IErrorFilterDisplayViewModel));
        }
    }
}
