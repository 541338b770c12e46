/*
 * Lap-marker page of the Go To window: it exposes its injected lap-markers component and forwards
 * SyncMarkers to it together with the base class's Session.
 */
using System;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Plugins.GoTo.Interfaces;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerComponents;

namespace ZenteRix.Plugins.GoTo.ViewModels
{
    internal class GoToLapMarkersViewModel(
        IDialogProvider dialogProvider,
        IDispatcherSchedulerProvider dispatcherSchedulerProvider, 
        IGotoLapMarkersComponentViewModel lapMarkersComponent)
        : GoToMarkersViewModelBase(dialogProvider, dispatcherSchedulerProvider),
         IGoToLapMarkersViewModel
    {
        private readonly IGotoLapMarkersComponentViewModel lapMarkersComponent = lapMarkersComponent;

        public override IGotoLapMarkersComponentViewModel MarkersComponent
        {
            get => lapMarkersComponent;
        }

        /// <summary>
        /// With the default arguments, the component is synced against Session with selectDefault
        /// false and a null marker id.
        /// </summary>
        protected override void SyncMarkers(bool selectDefault = false, Guid? selectedMarkerId = null)
        {
            MarkersComponent.SyncItems(Session, selectDefault, selectedMarkerId);  
        }
    }
}
