/*
 * Custom-marker page of the Go To window: the shared base class supplies Session and the dialog
 * and scheduler services, and this class only supplies the custom-markers component and forwards
 * SyncMarkers to it.
 */
using System;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Plugins.GoTo.Interfaces;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerComponents;

namespace ZenteRix.Plugins.GoTo.ViewModels
{
    internal class GoToCustomMarkersViewModel(
        IDialogProvider dialogProvider,
        IDispatcherSchedulerProvider dispatcherSchedulerProvider, 
        IGotoCustomMarkersComponentViewModel customMarkersComponent)
        : GoToMarkersViewModelBase(dialogProvider, dispatcherSchedulerProvider),
         IGoToCustomMarkersViewModel
    {
        private readonly IGotoCustomMarkersComponentViewModel customMarkersComponent = customMarkersComponent;

        public override IGotoCustomMarkersComponentViewModel MarkersComponent
        {
            get => customMarkersComponent;
        }

        /// <summary>
        /// Passes the base class's current Session to the component, along with the caller's
        /// selection options unchanged.
        /// </summary>
        protected override void SyncMarkers(bool selectDefault = false, Guid? selectedMarkerId = null)
        {
            MarkersComponent.SyncItems(Session, selectDefault, selectedMarkerId);
        }
    }
}
