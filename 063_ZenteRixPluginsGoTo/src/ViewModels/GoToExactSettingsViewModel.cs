/*
 * Exact-settings page of the Go To window, built on the same base class as the marker pages and
 * driven by a lap-markers component.
 */
using System;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.GoTo.Interfaces;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerComponents;

namespace ZenteRix.Plugins.GoTo.ViewModels
{
    internal class GoToExactSettingsViewModel(
        IDialogProvider dialogProvider, 
        IDispatcherSchedulerProvider dispatcherSchedulerProvider, 
        IGotoLapMarkersComponentViewModel lapMarkersComponent) 
        : GoToMarkersViewModelBase(dialogProvider, dispatcherSchedulerProvider), IGoToExactSettingViewModel
    {
        /// <summary>
        /// Lap-marker components are registered without a shared lifetime, so this is a different
        /// instance from the one held by the lap-markers page.
        /// </summary>
        private readonly IGotoLapMarkersComponentViewModel lapMarkersComponent = lapMarkersComponent;

        public override IGotoLapMarkersComponentViewModel MarkersComponent 
        {
            get => lapMarkersComponent;
        }

        protected override void SyncMarkers(bool selectDefault = false, Guid? selectedMarkerId = null)
        {
            MarkersComponent.SyncItems(Session, selectDefault, selectedMarkerId);
        }
    }
}
