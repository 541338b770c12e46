/*
 * Adds an import/export window to the host application. The Autofac module registers the plugin,
 * the window, its view model and the factory. The constructor receives the menu registry and view
 * service. When the host calls Initialise, the plugin adds a menu entry that runs the launch
 * command. It also registers the window with its view model under a resource-defined name, so the
 * view service can pair them later.
 */
using ZenteRix.Api;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.ConfigurationManagement.ViewModels;
using ZenteRix.Plugins.ConfigurationManagement.Views;
using System.ComponentModel.Composition;
using ZenteRix.Plugins.ConfigurationManagement.Interfaces;
using ZenteRix.Plugins.ConfigurationManagement.Services;
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Core.Autofac;

namespace ZenteRix.Plugins.ConfigurationManagement
{
    internal sealed class Plugin : AtlasAssemblyPluginBase, IAtlasDisplayPlugin
    {
        private readonly IMenuRegistry menuRegistry;
        private readonly IViewService viewService;

        public Plugin(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, IMenuRegistry menuRegistry, IViewService viewService)
            : base(pluginVersion, assemblyInfoProvider)
        {
            this.menuRegistry = menuRegistry;
            this.viewService = viewService;
        }

        public override void Initialise()
        {
            // The plugin's Identifier ties the menu entry to this plugin. The two resource strings
            // give the parent menu and the item caption.
            this.menuRegistry.Register<LaunchImportExportWindowCommand>(this.Identifier, 290, Properties.Resources.MenuItemTools, Properties.Resources.ImportExportMenuName);
            this.viewService.Register<ImportExportWindow, ImportExportViewModel>(Properties.Resources.ImportExportWindow);
        }
    }

    /// <summary>
    /// The MEF Export attribute lets composition find this module as an IModule, so its Load method
    /// adds these registrations to the container.
    /// </summary>
    [Export(typeof (IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin, IAtlasDisplayPlugin>();
            builder.RegisterType<ImportExportWindow>();
            builder.RegisterType<ImportExportViewModel>();
            builder.RegisterType<ImportExportFactory, IImportExportFactory>();
        }
    }
}
