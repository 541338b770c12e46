/*
 * Keeps a list of composite session containers in step with add and remove signals from the signal
 * bus, picks a container and a lap by default, and writes the user's choices into the AutoGenerate
 * model. Each signal handler moves its work onto the dispatcher, changes the collection, and then
 * fills an empty container selection. Selecting a container stores its key in the model and loads
 * its primary session's laps, which in turn fills an empty lap selection and stores the lap
 * number. Both subscriptions are held in one CompositeDisposable and released when the view model
 * is disposed. The file also holds an immutable event-args class that carries a configuration name
 * with its previous and updated values.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Concurrency;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using ZenteRix.Api;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Signals;


namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
    internal sealed class AutoGenerateCircuitViewModel : DisposableBindableBase
    {
        private readonly Models.AutoGenerate model;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        /// <summary>
        /// Holds both signal subscriptions. UnsubscribeFromEvents disposes it and nothing recreates
        /// it, so after disposal the view model stops reacting to container signals.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly ISignalBus signalBus;

        /// <summary>
        /// Only the dispatcher-scheduled handlers change this collection, so bound views see its
        /// changes on the dispatcher thread.
        /// </summary>
        private IDeferredNotificationObservableCollection<ICompositeSessionContainerController> compositeSessionContainers;

        private IParameterController distanceParameter;
        private IParameterController gpslatGParameter;
        private IParameterController gpsLatParameter;
        private IParameterController gpsLongParameter;

        private IReadOnlyList<ILap> primaryCompositeSessionLaps;
        private ICompositeSessionContainerController selectedCompositeSessionContainer;
        /// <summary>
        /// Kept across container changes: when a new lap list arrives,
        /// UpdateSelectedPrimaryCompositeSessionLap fills the selection only if it is null, so a
        /// lap chosen earlier stays selected.
        /// </summary>
        private ILap selectedPrimaryCompositeSessionLap;

        private IParameterController speedParameter;

        internal AutoGenerateCircuitViewModel(Models.AutoGenerate model, IDispatcherSchedulerProvider schedulerProvider, ISignalBus signalBus)
        {
            this.model = model;
            this.schedulerProvider = schedulerProvider;
            this.signalBus = signalBus;

            // The command parameter chooses which parameter slot BrowseParameter acts on.
            this.BrowserParameterCommand = new DelegateCommand<BrowseParameterType>(this.BrowseParameter);

            this.compositeSessionContainers = new DeferredNotificationObservableCollection<ICompositeSessionContainerController>();

            // The command and the collection are created before subscribing, so any handler that
            // runs later finds both in place.
            this.SubscribeToEvents();
        }

        public ICommand BrowserParameterCommand { get; private set; }

        /// <summary>
        /// The handlers go through this property while UpdateSelectedCompositeSessionContainer
        /// reads the field, so a replaced collection is seen by both.
        /// </summary>
        public IDeferredNotificationObservableCollection<ICompositeSessionContainerController> CompositeSessionContainers
        {
            get { return this.compositeSessionContainers; }
            set
            {
                compositeSessionContainers = value;
                this.OnPropertyChanged(nameof(CompositeSessionContainers));
            }
        }

        /// <summary>
        /// Expects a non-null controller: a null value is stored in the field, and then reading
        /// Identifier throws before the model is updated or a change is raised. The other parameter
        /// setters follow the same pattern.
        /// </summary>
        public IParameterController DistanceParameter
        {
            get { return this.distanceParameter; }
            set
            {
                this.distanceParameter = value;
                this.model.DistanceParameterIdentifier = value.Identifier;
                this.OnPropertyChanged(nameof(DistanceParameter));
            }
        }

        /// <summary>
        /// Gain and Offset have no backing field, so the model is the only place their values are
        /// kept.
        /// </summary>
        public double Gain
        {
            get { return this.model.Gain; }
            set
            {
                this.model.Gain = value;
                this.OnPropertyChanged(nameof(Gain));
            }
        }

        public ICommand GenerateCommand { get; private set; }

        public IParameterController GpsLatParameter
        {
            get { return this.gpsLatParameter; }
            set
            {
                this.gpsLatParameter = value;
                this.model.GpsLatParameterIdentifier = value.Identifier;
                this.OnPropertyChanged(nameof(GpsLatParameter));
            }
        }

        public IParameterController GpsLongParameter
        {
            get { return this.gpsLongParameter; }
            set
            {
                this.gpsLongParameter = value;
                this.model.GpsLongParameterIdentifier = value.Identifier;
                this.OnPropertyChanged(nameof(GpsLongParameter));
            }
        }

        public IParameterController LatGParameter
        {
            get { return this.gpslatGParameter; }
            set
            {
                this.gpslatGParameter = value;
                this.model.LatGParameterIdentifier = value.Identifier;
                this.OnPropertyChanged(nameof(LatGParameter));
            }
        }

        public double Offset
        {
            get { return this.model.Offset; }
            set
            {
                this.model.Offset = value;
                this.OnPropertyChanged(nameof(Offset));
            }
        }

        /// <summary>
        /// Raises the change first, then fills an empty lap selection. For example, with laps 1, 2
        /// and 3 and no selection, lap 1 is selected and LapNumber becomes 1. With an empty list,
        /// FirstOrDefault gives null and LapNumber stays 0.
        /// </summary>
        public IReadOnlyList<ILap> PrimaryCompositeSessionLaps
        {
            get { return this.primaryCompositeSessionLaps; }
            set
            {
                this.primaryCompositeSessionLaps = value;
                this.OnPropertyChanged(nameof(PrimaryCompositeSessionLaps));

                if (this.primaryCompositeSessionLaps != null)
                {
                    this.UpdateSelectedPrimaryCompositeSessionLap();
                }
            }
        }

        /// <summary>
        /// Null writes an empty key to the model and skips SynchroniseLaps, so the previous lap
        /// list and lap selection stay as they were.
        /// </summary>
        public ICompositeSessionContainerController SelectedCompositeSessionContainer
        {
            get { return this.selectedCompositeSessionContainer; }
            set
            {
                this.selectedCompositeSessionContainer = value;
                this.model.CompositeSessionContainerKey = value?.Key.ToString() ?? "";
                this.OnPropertyChanged(nameof(SelectedCompositeSessionContainer));
                if (this.selectedCompositeSessionContainer != null)
                    this.SynchroniseLaps();
            }
        }

        public ILap SelectedPrimaryCompositeSessionLap
        {
            get { return this.selectedPrimaryCompositeSessionLap; }
            set
            {
                this.selectedPrimaryCompositeSessionLap = value;
                // A null lap is stored in the model as lap number 0.
                this.model.LapNumber = value?.Number ?? 0;
                this.OnPropertyChanged(nameof(SelectedPrimaryCompositeSessionLap));
            }

        }

        public IParameterController SpeedParameter
        {
            get { return this.speedParameter; }
            set
            {
                this.speedParameter = value;
                this.model.SpeedParameterIdentifier = value.Identifier;
                this.OnPropertyChanged(nameof(SpeedParameter));
            }
        }

        protected override void OnDisposeManagedResources()
        {
            this.UnsubscribeFromEvents();
        }

        /// <summary>
        /// Enum values that are not listed below do nothing.
        /// </summary>
        private void BrowseParameter(BrowseParameterType parameterType)
        {
            switch (parameterType)
            {
                case BrowseParameterType.Distance:
                    this.ShowParameterBrowser(this.distanceParameter);
                    break;

                case BrowseParameterType.Speed:
                    this.ShowParameterBrowser(this.speedParameter);
                    break;

                case BrowseParameterType.LatG:
                    this.ShowParameterBrowser(this.LatGParameter);
                    break;

                case BrowseParameterType.GpsLat:
                    this.ShowParameterBrowser(this.GpsLatParameter);
                    break;

                case BrowseParameterType.GpsLong:
                    this.ShowParameterBrowser(this.gpsLongParameter);
                    break;
            }
        }

        /// <summary>
        /// Signals may arrive on another thread, so the work is scheduled on the dispatcher. The
        /// first container added to an empty list becomes selected, and its laps load through the
        /// selection setter.
        /// </summary>
        private void HandleCompositeSessionContainerAdded(CompositeSessionContainerAdded payload)
        {
            Scheduler.Schedule(this.schedulerProvider.Dispatcher,
                () =>
                {
                    this.CompositeSessionContainers.Add(payload.Data.CompositeSessionContainer);
                    this.UpdateSelectedCompositeSessionContainer();
                });
        }

        /// <summary>
        /// Containers are matched by InstanceIdentifier. If none matches, the whole action does
        /// nothing.
        /// </summary>
        private void HandleCompositeSessionContainerRemoved(CompositeSessionContainerRemoved payload)
        {
            Scheduler.Schedule(this.schedulerProvider.Dispatcher,
                () =>
                {
                    if (this.CompositeSessionContainers.Any(x => x.InstanceIdentifier == payload.Data.InstanceIdentifier))
                    {
                        var cscc = this.CompositeSessionContainers.FirstOrDefault(x => x.InstanceIdentifier == payload.Data.InstanceIdentifier);
                        this.CompositeSessionContainers.Remove(cscc);
                        // The selection is cleared through the property, so the model key is reset
                        // to an empty string before a replacement is picked.
                        if (this.selectedCompositeSessionContainer == cscc)
                        {
                            this.SelectedCompositeSessionContainer = null;
                        }
                        // This only fills an empty selection. If the removed container was the
                        // selected one, the selection was cleared above, so the first remaining
                        // container is picked.
                        this.UpdateSelectedCompositeSessionContainer();
                    }
                });
        }

        private void ShowParameterBrowser(IParameterController parameter)
        {
        }

        private void SubscribeToEvents()
        {
            // Each signal type is routed to its own handler, and both subscriptions are tied to
            // disposables so that disposal ends them together.
            this.disposables.AddSubscription(this.signalBus, (CompositeSessionContainerAdded p) => this.HandleCompositeSessionContainerAdded(p))
                            .AddSubscription(this.signalBus, (CompositeSessionContainerRemoved p) => this.HandleCompositeSessionContainerRemoved(p));
        }

        /// <summary>
        /// Requires a non-null selected container. The setter checks this before calling. Assigning
        /// through the property runs the lap auto-selection.
        /// </summary>
        private void SynchroniseLaps()
        {
            var pcs = this.selectedCompositeSessionContainer.PrimaryCompositeSession;
            this.PrimaryCompositeSessionLaps = pcs.Laps;
        }

        private void UnsubscribeFromEvents()
        {
            this.disposables.Dispose();
        }

        /// <summary>
        /// This only fills an empty selection and never replaces an existing one. An empty
        /// collection leaves it null.
        /// </summary>
        private void UpdateSelectedCompositeSessionContainer()
        {
            if (this.selectedCompositeSessionContainer == null)
            {
                this.SelectedCompositeSessionContainer = this.compositeSessionContainers.FirstOrDefault();
            }
        }

        private void UpdateSelectedPrimaryCompositeSessionLap()
        {
            if (this.selectedPrimaryCompositeSessionLap == null)
            {
                this.SelectedPrimaryCompositeSessionLap = this.primaryCompositeSessionLaps.FirstOrDefault();
            }
        }
    }

    /// <summary>
    /// Carries a configuration name with its previous and updated string values. All three are set
    /// once in the constructor and are read-only afterwards.
    /// </summary>
    internal class CircuitConfigurationChangedEventArgs : EventArgs
    {
        public CircuitConfigurationChangedEventArgs(string configurationName, string previousValue, string updatedValue)
        {
            this.ConfigurationName = configurationName;
            this.PreviousValue = previousValue;
            this.UpdatedValue = updatedValue;
        }

        public string ConfigurationName { get; }
        public string PreviousValue { get; }
        public string UpdatedValue { get; }
    }
}
