/*
 * Contract for a view model of one session set: the composite session view models in Children,
 * plus an alias, colour, number, flag, sort settings and an exposed CompositeDisposable. It
 * accepts drops in two forms: onto the set with an optional IDropTarget, or onto a specific
 * ICompositeSessionViewModel. It also exposes commands, with matching CanExecute flags, for
 * removing sessions, recorders or both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    internal interface ISessionSetViewModel : IDisposable
    {
        event PropertyChangedEventHandler PropertyChanged;

        string Alias { get; set; }

        bool CanExecuteRemoveRecorder { get; }

        bool CanExecuteRemoveSession { get; }

        bool CanExecuteRemoveSessionAndRecorder { get; }

        DeferredNotificationObservableCollection<ICompositeSessionViewModel> Children { get; }

        AtlasColor Color { get; set; }

        ICompositeSessionContainerController CompositeSessionContainerController { get; }

        Type[] DataTypes { get; }

        CompositeDisposable Disposables { get; }

        ICommand DuplicateCommand { get; }

        string Flag { get; }

        int Number { get; }

        DelegateCommand PromoteCommand { get; set; }

        ICommand RemoveCommand { get; }

        DelegateCommand RemoveRecorderBehaviourCommand { get; set; }

        DelegateCommand RemoveSessionAndRecorderBehaviourCommand { get; set; }

        DelegateCommand RemoveSessionBehaviourCommand { get; set; }

        ListSortDirection SortDirection { get; set; }

        string SortText { get; set; }

        /// <summary>
        /// Drop(data) with no further arguments binds to this overload, passing a null target and
        /// false.
        /// </summary>
        bool Drop(object data, IDropTarget dropTarget = null, bool removeDragSource = false);

        bool Drop(object data, ICompositeSessionViewModel dropTarget);

        IEnumerable<IHierarchicalItem> GetChildren(object parent);

        void InitializeBatchAppendLoad(Guid batchAppendLoadIdentifier, int batchSize);

        void SyncSessions();
    }
}
