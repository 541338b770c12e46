/*
 * Keeps the top tree node of the data sources in step with the data source service. The
 * constructor builds the node's context menu: a refresh item, a separator, then one add item per
 * data source type. It then subscribes to the service's added, removed and changed events and to
 * the connection configuration service's refresh event. Each event handler builds or finds a child
 * view model and applies the list change on the dispatcher scheduler, keeping the children in
 * comparer order. Disposal removes the same subscriptions before the base class releases its
 * resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Plugins.SessionBrowser.CustomEventArgs;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Model;
using ZenteRix.Plugins.SessionBrowser.Properties;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource
{
	internal sealed class DataSourceRootViewModel : DataSourceRootViewModelBase
	{
		/// <summary>
		/// initialises a new instance of the <see cref="DataSourceRootViewModel"/> class. 
		/// </summary>
		/// <param name="logger">the logger.</param>
		/// <param name="dialogProvider">the dialog provider.</param>
		/// <param name="schedulerProvider">the schedule provider.</param>
		/// <param name="dataSourceService">the data source service.</param>
		/// <param name="connectionConfigurationService">the connection configuration service.</param>
		/// <param name="fileSessionWatcherService">the file session watcher service</param>
		/// <param name="dataSourceRoot">the data source root.</param>
		/// <param name="contextMenuManager">the context menu manager</param>
		/// <param name="dataSourceTypes">the data source types</param>
		/// <exception cref="ArgumentNullException">dataSourceService cannot be null</exception>
		public DataSourceRootViewModel(ILogger logger, IDialogProvider dialogProvider, IDispatcherSchedulerProvider schedulerProvider, IDataSourceService dataSourceService, IDatabaseConnectionConfigurationService connectionConfigurationService, IFileSessionWatcherService fileSessionWatcherService,
			DataSourceRoot dataSourceRoot, IContextMenuManager contextMenuManager, IEnumerable<IDataSourceTypeViewModel> dataSourceTypes)
			: base(schedulerProvider, dataSourceService, null, dataSourceRoot)
		{
			this.logger = logger;
			this.dialogProvider = dialogProvider;
			this.schedulerProvider = schedulerProvider;
			// Only this dependency is checked. A null service throws ArgumentNullException before
			// any event subscription is made.
			this.dataSourceService = dataSourceService ?? throw new ArgumentNullException(nameof(dataSourceService));
			this.connectionConfigurationService = connectionConfigurationService;
			this.fileSessionWatcherService = fileSessionWatcherService;
			// The menu is built before subscribing, so DataSourceTypes is already set by the time
			// any event handler can run.
			DataSourceTypes = CreateContextMenuItems(contextMenuManager, dataSourceTypes);
			SubscribeToEvents();
		}

		private readonly IDatabaseConnectionConfigurationService connectionConfigurationService;
		private readonly IDataSourceService dataSourceService;
		private readonly IDialogProvider dialogProvider;
		private readonly IFileSessionWatcherService fileSessionWatcherService;
		private readonly ILogger logger;
		private readonly IDispatcherSchedulerProvider schedulerProvider;

		public IEnumerable<IContextMenuItemViewModel> DataSourceTypes { get; }

		/// <summary>
		/// Async void, so the caller does not wait for the service to record the new checked state
		/// and is not told when it finishes.
		/// </summary>
		protected override async void HandleIsCheckedChanged(IDataSourceViewModel dataSourceViewModel)
		{
			await dataSourceService.UpdateCheckedDataSourcesAsync(dataSourceViewModel.DataSource);
		}

		protected override void OnAddIndexedFolder()
		{
			base.OnEditDatabaseConnections();
			dialogProvider.ShowIndexingFolderDialog(null);
		}

		/// <summary>
		/// The handlers are detached first, so no service event reaches this node while the base
		/// class tears down its state.
		/// </summary>
		protected override void OnDisposeManagedResources()
		{
			UnsubscribeFromEvents();
			base.OnDisposeManagedResources();
		}

		protected override void OnEditDatabaseConnections()
		{
			base.OnEditDatabaseConnections();
			dialogProvider.ShowDatabaseConnectionManagerDialog(null);
		}

		/// <summary>
		/// Once the service connection manager dialog call returns, a data source refresh is
		/// requested so the tree reflects the current connections.
		/// </summary>
		protected override void OnEditServiceDataSourceCommand()
		{
			base.OnEditServiceDataSourceCommand();
			dialogProvider.ShowServiceConnectionManagerDialog(null);
			OnRefreshDataSources();
		}

		/// <summary>
		/// Inserts the item before the first element that is not less than it, found by a linear
		/// scan, so an already sorted list stays sorted and an equal item goes in front of existing
		/// equals. Example: for list [A, C] and item B, A&lt;B moves the index to 1, then C&lt;B
		/// fails, so B goes in at 1 giving [A, B, C]. An empty list receives the item at index 0.
		/// With no comparer, Comparer&lt;T&gt;.Default is used.
		/// </summary>
		private static void AddSorted<T>(IList<T> list, T item, IComparer<T> comparer = null)
		{
			if (comparer == null)
				comparer = Comparer<T>.Default;

			int currentIndex = 0;
			while (currentIndex < list.Count && comparer.Compare(list[currentIndex], item) < 0)
				currentIndex++;

			list.Insert(currentIndex, item);
		}

		private IEnumerable<IContextMenuItemViewModel> CreateContextMenuItems(IContextMenuManager contextMenuManager,
			IEnumerable<IDataSourceTypeViewModel> dataSourceTypes)
		{
			var contextMenuItems = new[] {
				contextMenuManager.CreateMenuItem(Resources.MenuItemRefresh, false, RefreshDataSourcesCommand),

				contextMenuManager.CreateMenuSeparator()
				};

			// Each data source type adds one menu item labelled with its description and bound to
			// its own add command.
			var dataSourceTypeContextMenuItems = dataSourceTypes.Select(dst => contextMenuManager.CreateMenuItem(dst.DataSourceDescription, false, dst.AddDataSourceCommand));

			// Union keeps the refresh item and separator first and drops any type item equal to
			// one already in the sequence.
			return contextMenuItems.Union(dataSourceTypeContextMenuItems);
		}

		/// <summary>
		/// A refresh of connection configurations triggers a full data source refresh through the
		/// base class.
		/// </summary>
		private void HandleConnectionsRefreshed(object sender, EventArgs e)
		{
			RefreshDataSource();
		}

		private void HandleDataSourceAdded(object sender, DataSourceEventArgs dataSourceEventArgs)
		{
			var dataSource = dataSourceEventArgs.NewDataSource;

			// The view model is built on the thread that raised the event. Only the change to
			// Children is moved onto the dispatcher.
			var newViewModel = new DataSourceViewModel(logger, this, dataSource, dataSourceService, dialogProvider, fileSessionWatcherService);

			Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
			{
				// If the children have not been loaded and the new data source is enabled, the
				// root is expanded before the entry is inserted.
				if (!ChildrenLoaded && dataSource.IsEnabled)
					IsExpanded = true;
				AddSorted<ITreeViewItemViewModel>(Children, newViewModel, new TreeViewItemViewModelComparer());
			});
		}

		private void HandleDataSourceChanged(object sender, DataSourceEventArgs dataSourceEventArgs)
		{
			var oldDataSource = dataSourceEventArgs.OldDataSource;
			var newDataSource = dataSourceEventArgs.NewDataSource;

			var newViewModel = new DataSourceViewModel(logger, this, newDataSource, dataSourceService, dialogProvider, fileSessionWatcherService);

			Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
			{
				// The old entry is found by the old data source's name, and only the first match
				// is removed. When no child matches, the new entry is simply added.
				var childOld = Children.FirstOrDefault(x => x.Name == oldDataSource.Name);
				if (childOld != null)
					Children.Remove(childOld);
				if (!ChildrenLoaded && newDataSource.IsEnabled)
					IsExpanded = true;
				AddSorted<ITreeViewItemViewModel>(Children, newViewModel, new TreeViewItemViewModelComparer());
			});
		}

		private void HandleDataSourceRemoved(object sender, DataSourceEventArgs dataSourceEventArgs)
		{
			var dataSource = dataSourceEventArgs.OldDataSource;

			Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
			{
				// Removal matches by name and drops only the first child with that name. An
				// unknown name leaves Children unchanged.
				var child = Children.FirstOrDefault(x => x.Name == dataSource.Name);
				if (child != null)
					Children.Remove(child);
			});
		}

		private void RefreshDataSource()
		{
			OnRefreshDataSources();
		}

		/// <summary>
		/// These four subscriptions must match UnsubscribeFromEvents, because the services' event
		/// lists keep this node referenced until they are removed.
		/// </summary>
		private void SubscribeToEvents()
		{
			dataSourceService.DataSourceAdded += HandleDataSourceAdded;
			dataSourceService.DataSourceRemoved += HandleDataSourceRemoved;
			dataSourceService.DataSourceChanged += HandleDataSourceChanged;

			connectionConfigurationService.ConnectionsRefreshed += HandleConnectionsRefreshed;
		}

		private void UnsubscribeFromEvents()
		{

			dataSourceService.DataSourceAdded -= HandleDataSourceAdded;
			dataSourceService.DataSourceRemoved -= HandleDataSourceRemoved;
			dataSourceService.DataSourceChanged -= HandleDataSourceChanged;

			connectionConfigurationService.ConnectionsRefreshed -= HandleConnectionsRefreshed;
		}
	}
}
