/*
 * Contract for the top-level session browser view model, which gathers the other parts. These
 * include the data source service and root container, the session summaries list, session sets,
 * filter configurator, folder favourites, local recorders and the selected session's properties.
 * It is disposable and raises Disposed. It offers property-change notification both through
 * PropertyChanged and through per-property subscribe and unsubscribe calls. Busy and loading flags
 * and LoadingText carry progress state to the view, and SetModel and InitialiseModel work with a
 * ModelBase.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.UserControls;
using ZenteRix.Plugins.SessionBrowser.ViewModels;
using ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource;
using ZenteRix.Plugins.SessionBrowser.ViewModels.FilterConfigurator;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    internal interface ISessionBrowserViewModel : IDisposable
    {
        event EventHandler Disposed;

        event PropertyChangedEventHandler PropertyChanged;

        ActiveDataSourceType ActiveDataSourceType { get; set; }

        DeferredNotificationObservableCollection<ISessionBrowserColumnItem> ColumnItemViewModels { get; }

        DataSourceRootContainerViewModel DataSourceRootContainerViewModel { get; }

        IDataSourceService DataSourceService { get; }

        IDataSourceSessionSummariesViewModel DataSourceSessionSummariesViewModel { get; }

        ICommand DataSourcesTabControlSelectionChanged { get; }

        IView DataSourceSummaryView { get; set; }

        Type[] DataTypes { get; }

        FilterConfiguratorViewModel FilterConfiguratorViewModel { get; }

        IFolderBrowserControl FolderBrowserControlView { get; }

        FolderFavouritesViewModel FolderFavouritesViewModel { get; }

        Guid InstanceIdentifier { get; }

        bool IsBusy { get; set; }

        bool SessionListIsLoading { get; set; }

        bool FilterListIsLoading { get; set; }

        bool IsValid { get; }

        string LoadingText { get; set; }

        RecordersViewModel LocalRecorders { get; }

        ModelBase Model { get; }

        ICommand RefreshCommand { get; }

        /// <summary>
        /// Settable DelegateCommand typed on DataGridRowEditEndingEventArgs, so it receives the WPF
        /// row edit ending event data.
        /// </summary>
        DelegateCommand<DataGridRowEditEndingEventArgs> RowEditEndingCommand { get; set; }

        int SelectedDataSourceTabIndex { get; set; }

        string SelectedFolderPath { get; set; }

        ISessionSummaryPropertiesViewModel SessionProperties { get; set; }

        ISessionSetsViewModel SessionSetsViewModel { get; set; }

        void AddFilterColumn(string columnItemName);

        void InitialiseModel();

        /// <summary>
        /// With CallerMemberName, a call that passes no argument gets the name of the calling
        /// member, such as a property setter.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName] string propertyName = "");

        void SetModel(ModelBase model);

        void SubscribeToPropertyChanged(EventHandler<PropertyChangedEventArgs> handler, string propertyName);

        void UnsubscribeFromPropertyChanged(EventHandler<PropertyChangedEventArgs> handler, string propertyName);
    }
}
