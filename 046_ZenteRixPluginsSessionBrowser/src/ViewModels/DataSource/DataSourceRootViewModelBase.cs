/*
 * Base view model for a root node of the data source tree. It takes its name and image from the
 * DataSourceRoot it wraps. It exposes four commands, and each one goes through a private Execute
 * method to a protected hook. Refreshing is handled here by calling InitialiseDataSources on the
 * data source service. The other three hooks do nothing until a subclass overrides them.
 */
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Plugins.SessionBrowser.Model;
using ZenteRix.Plugins.SessionBrowser.Utilities;
using System.Windows.Input;
using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource
{
    internal abstract class DataSourceRootViewModelBase : TreeViewItemViewModel
    {
        protected DataSourceRootViewModelBase(IDispatcherSchedulerProvider schedulerProvider, IDataSourceService dataSourceService, ITreeViewItemViewModel parent, DataSourceRoot dataSourceRoot)
            : base(parent)
        {
            this.SchedulerProvider = schedulerProvider;
            this.DataSourceRoot = dataSourceRoot;
            this.DataSourceService = dataSourceService;

            // The commands are built once in the constructor and the ICommand instances are fixed,
            // so a subclass changes what a command does by overriding its hook.
            this.RefreshDataSourcesCommand = new DelegateCommand(this.ExecuteRefreshDataSourcesCommand);
            this.EditDatabaseConnectionsCommand = new DelegateCommand(this.ExecuteEditDatabaseConnectionsCommand);
            this.AddIndexedFolderCommand = new DelegateCommand(this.ExecuteAddIndexedFolderCommand);
            this.EditServiceDataSourceCommand = new DelegateCommand(this.ExecuteEditServiceDataSourceCommand);
        }

        public ICommand AddIndexedFolderCommand { get; }

        protected DataSourceRoot DataSourceRoot { get; }

        protected IDataSourceService DataSourceService { get; }

        public ICommand EditDatabaseConnectionsCommand { get; }

        public ICommand EditServiceDataSourceCommand { get; }

        /// <summary>
        /// Reads come from DataSourceRoot, not from the value stored by the base class's setter.
        /// </summary>
        public override string ImageResource => this.DataSourceRoot.ImageResource;

        public override string Name => this.DataSourceRoot.Name;

        public ICommand RefreshDataSourcesCommand { get; }

        protected IDispatcherSchedulerProvider SchedulerProvider { get; }

        protected virtual void OnAddIndexedFolder()
        { }

        protected virtual void OnEditDatabaseConnections()
        { }

        protected virtual void OnEditServiceDataSourceCommand()
        { }

        /// <summary>
        /// Not virtual, so every root refreshes the same way, through the shared service.
        /// </summary>
        protected void OnRefreshDataSources() => this.DataSourceService.InitialiseDataSources();

        private void ExecuteAddIndexedFolderCommand() => this.OnAddIndexedFolder();

        private void ExecuteEditDatabaseConnectionsCommand() => this.OnEditDatabaseConnections();

        private void ExecuteEditServiceDataSourceCommand() => this.OnEditServiceDataSourceCommand();

        private void ExecuteRefreshDataSourcesCommand() => this.OnRefreshDataSources();
    }
}
