/*
 * An Autofac module that registers the session browser's plugin, command, services, views and view
 * models. The MEF Export as an Autofac IModule lets the host find and load the module. Most
 * services, views and view models use RegisterSingleInstance. The command, the plugin, the indexed
 * summary collection, the view model factory and the recorder editor window and view model use
 * RegisterType instead.
 */
using Autofac;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Plugins;
using ZenteRix.Plugins.SessionBrowser.Commands;
using ZenteRix.Plugins.SessionBrowser.Controllers.Filter;
using ZenteRix.Plugins.SessionBrowser.Controllers.Folder;
using ZenteRix.Plugins.SessionBrowser.Factories;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Services;
using ZenteRix.Plugins.SessionBrowser.Utilities;
using ZenteRix.Plugins.SessionBrowser.ViewModels;
using ZenteRix.Plugins.SessionBrowser.ViewModels.FilterConfigurator;
using ZenteRix.Plugins.SessionBrowser.Views;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.UserControls;
using ZenteRix.Platform.Presentation.Wpf.UserControls.FolderBrowser;

namespace ZenteRix.Plugins.SessionBrowser
{
    [ExcludeFromCodeCoverage]
    [Export(typeof(Autofac.Core.IModule))]
    public sealed class PluginModule : Module
    {
        

        /// <summary>
        /// Override to add registrations to the container.
        /// </summary>
        /// <remarks>
        /// Note that the ContainerBuilder parameter is unique to this module.
        /// </remarks>
        /// <param name="builder">The builder through which components can be registered.</param>
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ShowSessionBrowserWindowCommand>();
            // The plugin is exposed as IAtlasPlugin, the contract the host resolves it through.
            builder.RegisterType<Plugin, IAtlasPlugin>();
            // Registered with RegisterType, unlike the service singletons around it.
            builder.RegisterType<IndexedSessionSummaryCollection, IIndexedSessionSummaryCollection>();
            // A single configuration service, so Plugin's RegisterDefaultSettings call and any
            // other consumer share the same instance.
            builder.RegisterSingleInstance<SessionBrowserConfigurationService, ISessionBrowserConfigurationService>();
            builder.RegisterSingleInstance<FolderFavouriteController, IFolderFavouriteController>();
            builder.RegisterSingleInstance<SessionBrowserColumnItemViewModelFactory, ISessionBrowserColumnItemViewModelFactory>();
            // The browser view model and window on the next line both use RegisterSingleInstance,
            // matching the view registration in Plugin.
            builder.RegisterSingleInstance<SessionBrowserViewModel>();
            builder.RegisterSingleInstance<SessionBrowserWindow, ISessionBrowserWindow>();
            builder.RegisterSingleInstance<ShortcutHelper, IShortcutHelper>();
            builder.RegisterSingleInstance<DataSourceService, IDataSourceService>();
            builder.RegisterSingleInstance<DataSourceSessionSummaryViewModelFactory, IDataSourceSessionSummaryViewModelFactory>();
            builder.RegisterSingleInstance<DataSourceSessionSummariesView, IDataSourceSessionSummariesView>();           
            builder.RegisterSingleInstance<DataSourceSessionSummariesViewModel, IDataSourceSessionSummariesViewModel>();
            // The view model factory uses RegisterType, while the factories around it use
            // RegisterSingleInstance.
            builder.RegisterType<ViewModelsFactory, IViewModelsFactory>();
            builder.RegisterSingleInstance<FilterConfiguratorController, IFilterConfiguratorController>();
            builder.RegisterSingleInstance<FilterConfiguratorViewModel>();
            builder.RegisterSingleInstance<FolderFavouritesViewModel>();
            builder.RegisterSingleInstance<FolderTreeNodeViewModelFactory, IFolderTreeNodeViewModelFactory>();
            // The recorder editor window that Plugin registers with the view service, opened for one recorder.
            builder.RegisterType<RecorderEditorWindow>();
            // Uses RegisterType like the window above, which Plugin pairs with this view model.
            builder.RegisterType<RecorderEditorViewModel>();
        }
    }
}
