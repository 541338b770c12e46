/*
 * Contract for the view model behind the list of session summaries drawn from data sources. It
 * exposes ICommands that add, load, overwrite, pin, unpin and export sessions. It also exposes
 * filter and sort state, and flags that report whether a session or filter load is in progress.
 * Loading goes through LoadAsync for one source or LoadDataSources for a collection, both taking
 * an IProgressSessionProcessingStatusUpdate. Unload, UnloadAllDataSources and CancelAllLoadTasks
 * are the counterparts. Parent links it to the owning ISessionBrowserViewModel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    internal interface IDataSourceSessionSummariesViewModel : INotifyPropertyChanged
    {
        ICommand AddAppendedSessionsToNewSetCommand { get; }

        ICommand AddSessionsToCurrentSetCommand { get; }

        ICommand AddSessionsToNewSetCommand { get; }

        ICommand ExportSessionsCommand { get; }

        string FilterText { get; set; }

        bool HasManySelectedSessionsThatAreAllValid { get; }

        bool HasSelectedSessionsThatAreAllValid { get; }

        bool IsFilterEnabled { get; set; }

        bool IsProcessingSessionLoad { get; }

        bool IsProcessingFilterLoad { get; }

        ICommand LoadAppendedSessionsToSetCommand { get; }

        ICommand LoadSessionToSetCommand { get; }

        ICommand OverwriteSessionsInCurrentSetCommand { get; }

        ISessionBrowserViewModel Parent { get; set; }

        bool PinLiveSessionsEnabled { get; set; }

        ICommand PinSessionsCommand { get; }

        ICommand ReloadSummariesCommand { get; set; }

        IEnumerable<IDataSourceSessionSummaryViewModel> SelectedSessionSummaries { get; }

        IHierarchicalItem SelectedSessionSummaryViewModel { get; set; }

        ListSortDirection SortDirection { get; }

        string SortField { get; }

        ICommand UnpinSessionsCommand { get; }

        void CancelAllLoadTasks();

        Task LoadAsync(IDataSource dataSource, IProgressSessionProcessingStatusUpdate progress);

        /// <summary>
        /// progress may be omitted, in which case null is passed; refreshSelectedFilter has no
        /// default and must always be given.
        /// </summary>
        Task LoadDataSources(IReadOnlyCollection<IDataSource> dataSources, bool refreshSelectedFilter, IProgressSessionProcessingStatusUpdate progress = null);

        void ReapplySelectedFavouriteFilter();

        void RefreshChildren();

        void RefreshAvailableSets();

        void RefreshSelectedSessionSummaries();

        Task ReloadCurrentDataSources();

        Task ReloadSilently();

        void SaveConfigurationOnClose();

        void SetSearchAndFilterProperties(string sortText, ListSortDirection direction);

        void Unload(Guid instanceIdentifier);

        void UnloadAllDataSources();
    }
}
