/*
 * Contract for a view model of one composite session node: it is an IHierarchicalItem, is
 * IDisposable, and raises PropertyChanged. It pairs read-only session data, such as SessionKey,
 * SessionSummary, start and end times, lap count and identifier, with settable state flags such as
 * IsLoading, IsRemoving, IsSsnLoading and IsEditingColor, and with two DelegateCommands. A
 * controller arrives through AssignLoadedSession and a summary through AssignSessionSummary, while
 * ClearAssignedSession takes no arguments. Drop, RemoveChild and RemoveChildren change the node's
 * children.
 */
using System;
using System.ComponentModel;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Plugins.SessionBrowser.ViewModels;
using SELNEVO.Core;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    internal interface ICompositeSessionViewModel : IHierarchicalItem, IDisposable
    {
        event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Indexer that returns a property value looked up by its name, typed as object, so callers
        /// must cast the result.
        /// </summary>
        object this[string propertyName] { get; }

        AtlasColor[] AvailableColors { get; }

        DelegateCommand ChangeCompositeSessionTypeCommand { get; }

        AtlasColor Color { get; set; }

        ICompositeSessionController CompositeSessionController { get; }

        int? CompositeSessionCount { get; set; }

        CompositeSessionMode CompositeSessionMode { get; set; }

        Type[] DataTypes { get; }

        long? EndTime { get; }

        bool HasRecorder { get; }

        string Identifier { get; }

        string IdentifierHint { get; }

        bool IsAssociate { get; set; }

        bool IsEditingColor { get; set; }

        /// <summary>
        /// Nullable, so it can hold null as well as true and false.
        /// </summary>
        bool? IsEnabled { get; set; }

        bool IsLoading { get; set; }

        bool IsPrimary { get; }

        bool IsRemoving { get; set; }

        bool IsSsnLoading { get; set; }

        int? LapCount { get; }

        string FriendlyName { get; }

        string DataSourceRoot { get; }

        IRecorderMappingViewModel RecorderMapping { get; set; }

        SessionKey SessionKey { get; }

        ISessionSummary SessionSummary { get; }

        string SsnLoadingProgressInfo { get; set; }

        long? StartTime { get; }

        DateTime? TimeOfRecording { get; }

        DelegateCommand ToggleSessionEnabledCommand { get; }

        string VersionString { get; set; }

        void AddLoadedSession();

        void AssignLoadedSession(ICompositeSessionController compositeSessionController, bool canAddRecorderFromCompositeSession);

        void AssignSessionSummary(ISessionSummary summary);

        void ClearAssignedSession();

        /// <summary>
        /// Both trailing parameters are optional, so Drop(data) passes a null drop target and false
        /// for removeDragSource.
        /// </summary>
        bool Drop(object data, IDropTarget dropTarget = null, bool removeDragSource = false);

        void RemoveChild(SessionSummaryViewModelBase sessionToRemove);

        void RemoveChildren();

        void TryRemoveRecorderBehaviour(bool removeRecorderFromWorkbook = true);
    }
}
