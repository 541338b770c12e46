/*
 * View model for one data source node in the session browser tree. It mirrors the source's checked
 * and enabled flags by subscribing to the source's change events, and it unsubscribes during
 * managed disposal. Its commands refresh a data source through the service and remove or rename
 * indexed folders. The folder commands act only when the wrapped source is an IFolderDataSource;
 * otherwise they log an error and stop.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Properties;
using System;
using System.Windows.Input;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource
{
    using ZenteRix.Api.Data.DataSource;
    using ZenteRix.Plugins.SessionBrowser.Infrastructure;

    internal sealed class DataSourceViewModel : DataSourceViewModelBase, IDroppableDataSource

    {
        private readonly IDataSource dataSource;
        private readonly IDataSourceService dataSourceService;
        private readonly IDialogProvider dialogProvider;
        private readonly IFileSessionWatcherService fileSessionWatcherService;
        private readonly ILogger logger;
        /// <summary>
        /// Shared across instances and returned by DataTypes, which therefore reports a single
        /// drag-and-drop type.
        /// </summary>
        private static readonly Type[] SupportedDragDropTypes = { typeof(IDroppableDataSource) };

        public DataSourceViewModel(ILogger logger, ITreeViewItemViewModel parent,
            IDataSource dataSource,
            IDataSourceService dataSourceService,
            IDialogProvider dialogProvider,
            IFileSessionWatcherService fileSessionWatcherService)
            : base(parent, dataSource, dataSourceService)
        {
            this.logger = logger;
            this.dataSource = dataSource;
            this.dataSourceService = dataSourceService;
            this.dialogProvider = dialogProvider;
            this.fileSessionWatcherService = fileSessionWatcherService;

            // Set after the base constructor has run, so each instance starts with the database
            // connection image whatever the source type.
            this.ImageResource = Resources.ImageDatabaseConnection;

            this.RefreshDatabaseConnectionCommand = new ActiproSoftware.Windows.Input.DelegateCommand<IDataSource>(this.ExecuteRefreshDatabaseConnectionCommand);
            this.RemoveIndexedFolderCommand = new DelegateCommand(this.ExecuteRemoveIndexedFolderCommand);
            this.RenameIndexedFolderCommand = new DelegateCommand<IWindow>(this.ExecuteRenameIndexedFolderCommand);
            // Copies the current enabled flag once; later changes arrive through the
            // IsEnabledChanged subscription below.
            this.IsEnabled = dataSource.IsEnabled;

            this.dataSource.IsCheckedChanged += this.HandleIsCheckedChanged;
            this.dataSource.IsEnabledChanged += this.HandleIsEnabledChanged;
        }

        public Type[] DataTypes => SupportedDragDropTypes;

        public ICommand RefreshDatabaseConnectionCommand { get; private set; }

        public ICommand RemoveIndexedFolderCommand { get; private set; }

        public ICommand RenameIndexedFolderCommand { get; private set; }

        public void Remove(object i)
        { }

        /// <summary>
        /// Detaches both handlers before base disposal, so the data source's events no longer
        /// reference this view model.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            this.dataSource.IsCheckedChanged -= this.HandleIsCheckedChanged;
            this.dataSource.IsEnabledChanged -= this.HandleIsEnabledChanged;

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Takes the data source from the command parameter instead of the one this node wraps.
        /// </summary>
        private void ExecuteRefreshDatabaseConnectionCommand(IDataSource dataSourceToRefresh)
            => this.dataSourceService.Refresh(dataSourceToRefresh);

        private void ExecuteRemoveIndexedFolderCommand()
        {
            if (!(this.DataSource is IFolderDataSource))
            {
                this.logger.Error("Attempted to remove a folder datasource that isn't a folder from the Session Browser");
                return;
            }

            // The prompt comes after the type check, so a source of the wrong type never shows it.
            // Any answer other than Yes leaves the folder watched.
            if (this.dialogProvider.ShowYesNoMessageBox(Platform.Presentation.Wpf.Properties.PresentationResources.RemoveSelectedIndexedFolderText) != DialogResult.Yes)
            {
                return;
            }

            this.fileSessionWatcherService.UnwatchFolder((IFolderDataSource)this.DataSource);
        }

        private void ExecuteRenameIndexedFolderCommand(IWindow window)
        {
            if (!(this.DataSource is IFolderDataSource))
            {
                this.logger.Error("Attempted to remove a folder datasource that isn't a folder from the Session Browser");
                return;
            }

            // The window comes from the command parameter and is passed to the dialog provider as
            // the dialog's owner along with the folder.
            this.dialogProvider.ShowIndexingFolderProperties((IFolderDataSource)this.DataSource, window);
        }

        /// <summary>
        /// Goes through the IsChecked override, which writes back to the data source. That setter's
        /// equality check ends the round trip when the value already matches.
        /// </summary>
        private void HandleIsCheckedChanged(object sender, ValueChangedEventArgs<bool> eventArgs)
            => this.IsChecked = eventArgs.NewValue;

        private void HandleIsEnabledChanged(object sender, ValueChangedEventArgs<bool> eventArgs)
            => this.IsEnabled = eventArgs.NewValue;
    }
}
