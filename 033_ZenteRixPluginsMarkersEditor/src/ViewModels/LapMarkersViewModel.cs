/*
 * Manages lap-trigger markers for the composite session, on top of the shared MarkersViewModel
 * behaviour. Adding a lap splits the lap under the current point at that point, after the user
 * confirms. The split is refused when either resulting piece would be shorter than ten seconds.
 * Deleting is further limited so that no session's first lap marker can be removed. The list is
 * resynced whenever the composite session reports that its laps were rebuilt, and the current
 * selection is kept.
 */
using System;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Status;
using ZenteRix.Plugins.MarkersEditor.Interfaces;
using ZenteRix.Plugins.MarkersEditor.Models;
using ZenteRix.Plugins.MarkersEditor.Properties;

namespace ZenteRix.Plugins.MarkersEditor.ViewModels
{
    internal class LapMarkersViewModel : MarkersViewModel, ILapMarkersViewModel
    {
        private const string DefaultLapName = "Lap 0";
        private const int DefaultLapTriggerSource = 1;
        private const int MinimalLapDurationInSeconds = 10;

        private readonly Api.Core.Signals.ISignalBus signalBus;
        /// <summary>
        /// Ten seconds, converted once to nanoseconds (10,000,000,000), because both split checks
        /// compare nanosecond timestamps against it.
        /// </summary>
        private readonly long minimalLapDurationInNanoseconds = TimeSpan.FromSeconds(MinimalLapDurationInSeconds).ToNanoseconds();

        public LapMarkersViewModel(IMarkerEditorViewModel markerEditor, ILogger logger,
                                   IDialogProvider dialogProvider, Api.Core.Signals.ISignalBus signalBus)
            : base(markerEditor, logger, dialogProvider)
        {
            this.signalBus = signalBus;
        }

        #region MarkersViewModel Abstract Members

        protected override string SupportedMarkerType => SupportedLapTriggerMarkerType;

        protected override Marker CreateNewMarker()
        {
            // The new marker starts at the current point and keeps the end time of the lap it
            // splits. It is numbered one higher than that lap, so splitting lap 3 produces
            // lapNumber "4".
            var lapUnderCurrentPoint = CompositeSession.GetLapUnderCurrentPoint();
            var lapNumberOfSelectedMarker = lapUnderCurrentPoint.Number + 1;
            var currentPoint = CompositeSession.Point;
            var endTimestamp = lapUnderCurrentPoint.EndTime;

            // The first check guards the tail piece. Example: the lap runs from 100 s to 130 s and
            // the point is at 125 s, so only 5 s remain and the split is refused with a status
            // warning.
            if (endTimestamp - currentPoint < minimalLapDurationInNanoseconds)
            {
                signalBus.SendStatusMessage($"Cannot create a lap shorter than {MinimalLapDurationInSeconds} seconds", StatusMessageState.Warning);
                return null;
            }

            // The second check guards the head piece, which is the existing lap that would be
            // shortened. With the same lap and the point at 105 s, only 5 s would be left, so the
            // split is refused. A point at 115 s passes both checks and creates a marker from 115
            // s to 130 s.
            if (currentPoint - lapUnderCurrentPoint.StartTime < minimalLapDurationInNanoseconds)
            {
                signalBus.SendStatusMessage($"Cannot make an existing lap shorter than {MinimalLapDurationInSeconds} seconds", StatusMessageState.Warning);
                return null;
            }

            // The label is the fixed default. The properties that follow store the lap number,
            // trigger source 1 and countForFastest "False" as strings.
            var newMarker = new Marker
            {
                MarkerType = SupportedLapTriggerMarkerType,
                StartTimestamp = currentPoint,
                EndTimestamp = endTimestamp,
                Label = DefaultLapName,
            };

            newMarker.AddProperty(new MarkerProperty
            {
                Name = "lapNumber",
                Value = lapNumberOfSelectedMarker.ToString()
            });

            newMarker.AddProperty(new MarkerProperty
            {
                Name = "triggerSource",
                Value = DefaultLapTriggerSource.ToString()
            });

            newMarker.AddProperty(new MarkerProperty
            {
                Name = "countForFastest",
                Value = false.ToString()
            });

            return newMarker;
        }

        protected override string DeleteMarkerConfirmationMessage => Resources.DeleteLapMarkerConfirmationMessage;

        protected override void OnAddCommand()
        {
            var result = DialogProvider.ShowYesNoMessageBox(Resources.AddLapMarkerConfirmationMessage);
            // Any answer other than Yes, including closing the dialog, leaves the markers
            // unchanged.
            if (result != DialogResult.Yes)
            {
                return;
            }

            base.OnAddCommand();
            // The update command runs immediately after the base add, so the new lap is applied
            // without a separate update step by the user.
            OnUpdateCommand();
        }

        /// <summary>
        /// Returns false when either the current selection is not a supported lap marker, 
        /// when it is the first lap marker of the current session and the session is not the first session,
        /// or when it is the first lap marker of the current composite session.
        /// </summary>
        protected override bool CanDeleteMarker => base.CanDeleteMarker && SelectedLapMarkerIsNotFirstLapOfAnySessionInCompositeSession;
        #endregion MarkersViewModel Abstract Members

        #region Composite Controller Events

        protected override void SubscribeToCompositeSessionControllerEvents()
        {
            // The base subscriptions run first. The LapsRebuilt hook is then added only when a
            // composite session exists.
            base.SubscribeToCompositeSessionControllerEvents();
            if (CompositeSession == null)
            {
                return;
            }

            CompositeSession.LapsRebuilt += HandleLapsRebuilt;
        }

        protected override void UnsubscribeFromCompositeSessionControllerEvents()
        {
            base.UnsubscribeFromCompositeSessionControllerEvents();
            if (CompositeSession == null)
            {
                return;
            }

            // This mirrors the subscribe step, so a composite session that is replaced or cleared
            // does not keep calling this view model.
            CompositeSession.LapsRebuilt -= HandleLapsRebuilt;
        }
        #endregion Composite Controller Events

        /// <summary>
        /// Goes through every session in the composite session. For each one it takes the first
        /// marker of the lap type and compares that marker's guid with the selected marker's. The
        /// result is true only when the selection matches none of those first markers.
        /// </summary>
        private bool SelectedLapMarkerIsNotFirstLapOfAnySessionInCompositeSession => CompositeSession.SessionControllers
                                                                                                     .All(s => s.Markers
                                                                                                                .First(m => m.MarkerType == SupportedMarkerType)
                                                                                                                .MarkerGuid != SelectedMarker.MarkerGuid);

        private void HandleLapsRebuilt(object sender, System.EventArgs e)
        {
            // Resyncs with the guid of the current selection, or null when nothing is selected, so
            // that the same marker can be reselected after the laps are rebuilt.
            SyncMarkers(false, SelectedMarker?.MarkerGuid);
        }
    }
}
