/*
 * Builds the data source tree root for the session browser and the list of data source types that
 * can be added. The constructor stores the shared services and fixes the type list, which depends
 * on a licence check. Initialise then creates one DataSourceRootViewModel for the database
 * connection group, passes it those services and types, and exposes it as a one-item read-only
 * collection for binding. Initialise must run before DataSourceRouteItemSource is read, because
 * that property is null until then.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.SessionBrowser.CustomEventArgs;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Model;
using ZenteRix.Plugins.SessionBrowser.Properties;
using ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource
{
	/// <summary>
	/// container that creates the data source root view models
	/// and holds the available data source types
	/// </summary>
	internal sealed class DataSourceRootContainerViewModel
	{

		/// <summary>
		/// initialises a new instance of the <see cref="DataSourceRootContainerViewModel"/> class. 
		/// </summary>
		/// <param name="logger">the logger.</param>
		/// <param name="schedulerProvider">the schedule provider.</param>
		/// <param name="dataSourceService">the data source service.</param>
		/// <param name="connectionConfigurationService">the connection configuration service.</param>
		/// <param name="dialogProvider">the dialog provider.</param>
		/// <param name="fileSessionWatcherService">the file session watcher service</param>
		/// <param name="licenseService">the license service</param>
		/// <param name="contextMenuManager">the context menu manager</param>
		public DataSourceRootContainerViewModel(ILogger logger, IDispatcherSchedulerProvider schedulerProvider, IDataSourceService dataSourceService, IDatabaseConnectionConfigurationService connectionConfigurationService, IDialogProvider dialogProvider, IFileSessionWatcherService fileSessionWatcherService, ILicenceService licenseService, IContextMenuManager contextMenuManager)
		{
			// The services are kept only so that Initialise can pass them to the root view model.
			// The licence service is used in the constructor alone and is not stored.
			this.logger = logger;
			this.schedulerProvider = schedulerProvider;
			this.dataSourceService = dataSourceService;
			this.connectionConfigurationService = connectionConfigurationService;
			this.dialogProvider = dialogProvider;
			this.fileSessionWatcherService = fileSessionWatcherService;
			this.contextMenuManager = contextMenuManager;

			// The database and folder types are always offered, in this order, and that order
			// carries through to the add entries in the root's context menu.
			List<IDataSourceTypeViewModel> dataSourceTypes = new List<IDataSourceTypeViewModel>
			{
				new DatabaseDataSourceTypeViewModel(Resources.MenuItemConnectionManager, dialogProvider),
				new FolderDataSourceTypeViewModel(Resources.MenuItemFolderIndexing, dialogProvider)
			};

			// The service connection type is added last, and only when the licence service accepts
			// this option name. Without it, the menu shows two add entries.
			if (licenseService.ValidateLicenceOption("RTA Data Service Connections"))
				dataSourceTypes.Add(new ServiceDataSourceTypeViewModel(Resources.MenuItemServiceConnections, dialogProvider));

			// Copied to an array so the set of types stays fixed after construction.
			DataSourceTypes = dataSourceTypes.ToArray();
		}

		private readonly IDatabaseConnectionConfigurationService connectionConfigurationService;
		private readonly IContextMenuManager contextMenuManager;
		private readonly IDataSourceService dataSourceService;
		private readonly IDialogProvider dialogProvider;
		private readonly IFileSessionWatcherService fileSessionWatcherService;
		private readonly ILogger logger;
		private readonly IDispatcherSchedulerProvider schedulerProvider;

		/// <summary>
		/// Null until Initialise runs. Each run replaces it with a new one-element collection.
		/// </summary>
		public IReadOnlyCollection<DataSourceRootViewModelBase> DataSourceRouteItemSource { get; private set; }

		public IEnumerable<IDataSourceTypeViewModel> DataSourceTypes { get; }

		public void Initialise()
		{
			var databaseConnectionGroup = new DataSourceRoot(Resources.DataSourceDatabaseConnectionGroup,
				Resources.ImageDatabaseConnectionGroup);

			// The root view model subscribes to data source and connection events in its own
			// constructor, so each Initialise call creates another subscribed root.
			var dataSourceRootViewModel = new DataSourceRootViewModel(logger, dialogProvider, schedulerProvider,
				dataSourceService, connectionConfigurationService, fileSessionWatcherService,
				databaseConnectionGroup, contextMenuManager, DataSourceTypes);

			var dataSourceRoute = new List<DataSourceRootViewModelBase>
			{
				dataSourceRootViewModel,
			};

			DataSourceRouteItemSource = new ReadOnlyCollection<DataSourceRootViewModelBase>(dataSourceRoute);
		}
	}
}
