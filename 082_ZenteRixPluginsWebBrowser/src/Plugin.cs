/*
 * Plugs a web browser display into the host. The constructor only stores the logger and the two
 * registries; Initialise does the rest. It names the plugin, then registers the browser view with
 * its view model, a menu entry, a toolbar button and a properties view model, all keyed by the
 * same name.
 */
namespace ZenteRix.Plugins.WebBrowser
{
    using System;
    using ZenteRix.Api;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Api.Plugins;
    using ZenteRix.Api.Presentation;
    using ZenteRix.Api.Presentation.Displays;
    using ZenteRix.Api.Presentation.Plugins;
    using ZenteRix.Api.Presentation.Views;
    using ZenteRix.Plugins.WebBrowser.Properties;
    using ZenteRix.Plugins.WebBrowser.View;
    using ZenteRix.Plugins.WebBrowser.ViewModel;

    internal sealed class Plugin : AtlasPluginBase, IAtlasDisplayPlugin
    {
        private const string PluginName = "WebBrowser";
        private const string PluginDescription = "Web Browser Display";
        private const string PluginInitialiseDebug = "Initialising new Web Browser Display";
        private const string PluginIconPath = "pack://application:,,,/ZenteRix.Plugins.WebBrowser;component/Resources/Images/MetroDark/WebBrowser16x16.png";
        /// <summary>
        /// Fixed identifier returned by Identifier, so the host sees the same value on every run.
        /// </summary>
        private static readonly Guid PluginGuid = new Guid("98FDED0C-D06E-4AB2-ACA5-7B2411A44D78");
        private readonly IDisplayRegistry displayRegistry;
        private readonly ILogger logger;
        private readonly IViewRegistry viewRegistry;

        public Plugin(ILogger logger, IDisplayRegistry displayRegistry, IViewRegistry viewRegistry, IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider)
            : base(pluginVersion, assemblyInfoProvider)
        {
            this.logger = logger;
            this.displayRegistry = displayRegistry;
            this.viewRegistry = viewRegistry;
        }

        /// <summary>
        /// DisplayName and Name stay null until Initialise assigns them.
        /// </summary>
        public override string DisplayName { get; protected set; }

        public override Guid Identifier => PluginGuid;

        public override string Name { get; protected set; }

        public override void Initialise()
        {
            this.logger.Debug(PluginInitialiseDebug);

            // Set the name and description of the plugin.
            this.Name = PluginName;
            // Name must be assigned before the registrations below, because each of them is keyed
            // by this.Name. The menu and toolbar calls pass PluginDescription for two arguments
            // along with the icon path, and the properties view model is registered under a
            // resource string rather than under Name.
            this.DisplayName = PluginDescription;

            // Register the display.
            this.displayRegistry.Register<WebBrowserView, WebBrowserViewModel>(this.Name);

            // Register the menu item within the Displays/More Displays menus
            this.displayRegistry.RegisterMenu(this.Name, PluginDescription, PluginDescription, PluginIconPath);

            // Register the toolbar button within the Displays group
            this.displayRegistry.RegisterToolbar(this.Name, PluginDescription, PluginDescription, PluginIconPath, true);

            // Register the properties view.
            this.viewRegistry.RegisterDisplayPropertiesViewModel<WebBrowserDisplayDisplayPropertiesViewModel>(Resources.DisplayPropertiesViewName);
        }
    }
}
