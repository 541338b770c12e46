using System;
using ZenteRix.Api;
using System.Windows;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.F1Timeline.EventArguments;
using ZenteRix.Plugins.F1Timeline.Interfaces;
using ZenteRix.Api.Presentation.Dialogs;
using System.Runtime.Versioning;
using ZenteRix.Plugins.F1Timeline.CanvasManagerAndItems;
using ZenteRix.Api.AxisMapping;
using System.Reactive.Disposables;
using System.Collections.Concurrent;
using System.Reactive.Linq;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    /// <summary>
    /// Which session member a request refers to: the session properties or the session summary.
    /// </summary>
    public enum SessionMemberType
    {
        SessionProperties,
        SessionSummary,
    }
    /// <summary>
    /// View model of one composite session row; it tracks which marker is selected and is
    /// disposable, so it releases its own resources when the row goes.
    /// </summary>
    internal interface ICompositeSessionItemViewModel : IDisposable
    {
        /// <summary>
        /// Raised with the newly selected marker when the selection changes.
        /// </summary>
        event EventHandler<MarkerViewModel> SelectedMarkerChanged;

        /// <summary>
        /// The markers listed in the row's lap drop-down.
        /// </summary>
        DeferredNotificationObservableCollection<MarkerViewModel> Markers { get; }

        /// <summary>
        /// The marker chosen in the lap drop-down.
        /// </summary>
        MarkerViewModel SelectedMarker { get; set; }

        /// <summary>
        ///  Set the Marker Plugin SelectedMarker VM as the Take that is closest to the point given.
        /// </summary>
        /// <param name="point">The selected timestamp</param>
        void SetLapMarkerSelectionFromPoint(long point);
        /// <summary>
        /// Takes the session as an argument rather than holding one, so the caller picks which
        /// session the markers follow.
        /// </summary>
        void SynchroniseMarkers(ICompositeSessionController compositeSession);
    }
}
