/*
 * Adds the internal TDiff parameter set to a waveform display, or takes it off, depending on three
 * conditions. The controller must be Visible, the x-axis must use a mapping other than "Time"
 * (DistanceMode), and the composite session container must hold more than one composite session.
 * At construction it subscribes only to the view model's container-set event. When that event
 * fires, it moves its ParametersChanged and CompositeSessionRemoving subscriptions to the new
 * container. Those events and changes to DistanceMode or Visible all rerun SetTimeDiffVisibility,
 * which keeps one ParameterSetModel instance in a field so that later re-adds reuse it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;

namespace ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta
{
    internal class TimeDeltaController : DisposableBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Source of the display's parameter sets, the current composite session container
        /// controller and the sample refresh that follows adding TDiff.
        /// </summary>
        private readonly WaveformDisplayViewModel displayViewModel;
        private readonly IParameterSetProvider parameterSetProvider;

        /// <summary>
        /// Container whose events are currently hooked; kept so the handlers can be detached when
        /// the view model supplies a different container.
        /// </summary>
        private ICompositeSessionContainerController compositeSessionContainerController;
        private bool distanceMode;
        /// <summary>
        /// Cached TDiff set: created on first need, or captured from the display when it is
        /// removed, so the same instance is handed to AddParameterSet later.
        /// </summary>
        private ParameterSetModel tDiffParameterSetModel;
        private bool visible;

        public TimeDeltaController(WaveformDisplayViewModel displayViewModel, IParameterSetProvider parameterSetProvider)
        {
            this.displayViewModel = displayViewModel;
            this.parameterSetProvider = parameterSetProvider;
            this.RegisterEvents();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setter reruns the visibility check even when the value is unchanged, and it raises
        /// no PropertyChanged.
        /// </summary>
        internal bool DistanceMode
        {
            get => this.distanceMode;
            set
            {
                this.distanceMode = value;
                this.SetTimeDiffVisibility();
            }
        }

        /// <summary>
        /// Only a real change reruns the check and raises PropertyChanged, so setting the same
        /// value twice adds or removes nothing.
        /// </summary>
        internal bool Visible
        {
            get => this.visible;
            set
            {
                if (this.visible != value)
                {
                    this.visible = value;
                    this.SetTimeDiffVisibility();
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Visible)));
                }
            }
        }

        protected override void OnDisposeManagedResources()
        {
            this.UnregisterEvents();
        }

        internal void OnAxisMappingChanged(IXAxisMappingInstance xAxisMappingInstance)
        {
            // A null mapping turns distance mode off; any other mapping whose name is not exactly
            // "Time" (ordinal, case-sensitive comparison) turns it on.
            this.DistanceMode = xAxisMappingInstance != null && !xAxisMappingInstance.MappingName.Equals("Time");
        }

        internal void OnParameterManuallyRemoved(IEnumerable<IParameterController> list)
        {
            // Clearing Visible when the user removes TDiff by hand stops the next visibility check
            // from adding it straight back.
            if (list.Any(p => p.Identifier == TimeDeltaFunctionGenerator.FunctionIdentifier))
            {
                this.Visible = false;
            }
        }

        private void CompositeSessionContainerController_CompositeSessionRemoving(object sender, CompositeSessionRemovedEventArgs e)
        {
            // Subtracts one from the session count: with two sessions, one of them being removed,
            // 2 - 1 = 1 fails the "> 1" test and TDiff is taken off.
            this.SetTimeDiffVisibility(1);
        }

        private void CompositeSessionContainerController_ParametersChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            this.SetTimeDiffVisibility();
        }

        private void DisplayViewModel_CompositeSessionContainerControllerSet(object sender, EventArgs e)
        {
            // The old container is unhooked before the new one is hooked, so handlers are neither
            // doubled nor left on a replaced container.
            if (this.compositeSessionContainerController != null)
            {
                this.compositeSessionContainerController.CompositeSessionRemoving -= this.CompositeSessionContainerController_CompositeSessionRemoving;
                this.compositeSessionContainerController.ParametersChanged -= this.CompositeSessionContainerController_ParametersChanged;
            }

            this.compositeSessionContainerController = this.displayViewModel.CompositeSessionContainerController;

            if (this.compositeSessionContainerController != null)
            {
                this.compositeSessionContainerController.CompositeSessionRemoving += this.CompositeSessionContainerController_CompositeSessionRemoving;
                this.compositeSessionContainerController.ParametersChanged += this.CompositeSessionContainerController_ParametersChanged;
            }

            // Recomputes right away, because a new container may have a different session count.
            this.SetTimeDiffVisibility();
        }

        private void RegisterEvents()
        {
            //To recalculate visibility when loading.
            this.displayViewModel.CompositeSessionContainerControllerSet += this.DisplayViewModel_CompositeSessionContainerControllerSet;
        }

        /// <summary>
        /// removingSession is subtracted from the session count. If all three conditions hold,
        /// TDiff is added only when no parameter set with its identifier is already on the display.
        /// If they don't hold, an existing TDiff set is removed from both the provider and the
        /// display. Example: Visible and DistanceMode true with 2 sessions and removingSession 0
        /// gives 2 &gt; 1, so TDiff is added if absent.
        /// </summary>
        private void SetTimeDiffVisibility(int removingSession = 0)
        {
            // Nothing can be decided before a container exists; this also makes calls to the
            // DistanceMode or Visible setters made before then no-ops.
            if (this.displayViewModel.CompositeSessionContainerController == null)
            {
                return;
            }

            var multipleSessions = this.displayViewModel.CompositeSessionContainerController.CompositeSessions.Count - removingSession > 1;
            var shouldShowTimeDeltaInZoomMode = this.Visible && this.DistanceMode && multipleSessions;

            // Search TDiff availability.
            var tDiffParameterSet = this.displayViewModel.Display.ParameterSets.FirstOrDefault(p => p.Identifier == TimeDeltaFunctionGenerator.FunctionIdentifier);

            if (shouldShowTimeDeltaInZoomMode)
            {
                if (tDiffParameterSet == null)
                {
                    // The set is created once and then reused, including an instance captured at
                    // removal.
                    if (this.tDiffParameterSetModel == null)
                    {
                        this.tDiffParameterSetModel = new ParameterSetModel
                        {
                            Name = "TDiff",
                            ApplicationName = "Internal",
                            Identifier = TimeDeltaFunctionGenerator.FunctionIdentifier
                        };
                    }

                    this.parameterSetProvider.AddParameterSet(this.tDiffParameterSetModel);
                    //Need to refresh samples after adding the Tdiff, it means TdiffParameterSet (this.tDiffParameterSetModel)
                    this.displayViewModel.RefreshSampleData();
                }
            }
            else
            {
                if (tDiffParameterSet != null)
                {
                    // Keeps the removed instance so that the next add restores the same object.
                    this.tDiffParameterSetModel = tDiffParameterSet;
                    // Removes the controller from the provider by identifier and then removes the
                    // set from the display's list; both are needed for TDiff to disappear from the
                    // display.
                    this.parameterSetProvider.RemoveParameterSetController(TimeDeltaFunctionGenerator.FunctionIdentifier);
                    this.displayViewModel.Display.ParameterSets.Remove(tDiffParameterSet);
                }
            }
        }

        private void UnregisterEvents()
        {
            this.displayViewModel.CompositeSessionContainerControllerSet -= this.DisplayViewModel_CompositeSessionContainerControllerSet;
        }
    }
}
