/*
 * Contract for a view model of one session summary row from a data source; it is hierarchical,
 * draggable and raises PropertyChanged. Child rows come in two kinds, associates and alternates,
 * matching the ChildSessionType flags taken by LoadChildrenIfNotAlreadyLoaded. Their view models
 * come from the settable delegates GetAssociateSessionSummaryViewModels and
 * GetAlternateSessionSummaryViewModels, each returning a task of a read-only collection. Because
 * these delegates are settable, the owner can supply the fetching logic after construction. Export
 * progress, pin, check and state values are settable from outside.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.SessionBrowser.Model;
using SELNEVO.Core;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    public interface IDataSourceSessionSummaryViewModel : INotifyPropertyChanged, IHierarchicalItem, IDraggable
    {
        object this[string propertyName] { get; }

        IEnumerable<IDataSourceSessionSummaryViewModel> AlternateSessionSummaries { get; }

        bool AssociateLoadingEnabled { get; set; }

        IReadOnlyList<IExtendedAssociateDetail> Associates { get; }

        IEnumerable<IDataSourceSessionSummaryViewModel> AssociateSessionSummaries { get; }

        IDataSource DataSource { get; }

        long? EndTime { get; }

        double ExportProgress { get; set; }

        Func<Task<IReadOnlyCollection<IDataSourceSessionSummaryViewModel>>> GetAlternateSessionSummaryViewModels { get; set; }

        Func<Task<IReadOnlyCollection<IDataSourceSessionSummaryViewModel>>> GetAssociateSessionSummaryViewModels { get; set; }

        string GroupName { get; set; }

        bool HasVersion { get; }

        string Identifier { get; }

        bool IsAssociate { get; set; }

        bool IsChecked { get; set; }

        bool IsExporting { get; set; }

        bool IsPinned { get; set; }

        int? LapCount { get; }

        string Name { get; }

        SessionKey SessionKey { get; }

        ISessionSummary SessionSummary { get; }

        ISessionSummaryPropertiesViewModel SessionSummaryProperties { get; }

        string SessionType { get; }

        long? StartTime { get; }

        SessionState? State { get; set; }

        string VersionString { get; set; }

        string FriendlyName { get; }

        string DataSourceRoot { get; }

        void IdentifierChanged(SessionIdentifierChanged sessionIdentifier);

        /// <summary>
        /// Defaults to ChildSessionType.All, the combination of Associate and Alternate.
        /// </summary>
        Task LoadChildrenIfNotAlreadyLoaded(ChildSessionType childTypesToLoad = ChildSessionType.All);

        void RefreshAssociateSelection(bool loadAssociates);

        Task UpdateSessionSummary(ISessionSummary sessionSummary);
    }
}
