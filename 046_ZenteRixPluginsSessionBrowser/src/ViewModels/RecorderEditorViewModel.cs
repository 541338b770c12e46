/*
 * Wraps a recorder's editor for display. The constructor asks the editor service for the
 * recorder's editor view model and view, fails if either is missing, and binds the view to the
 * view model only once that view model is initialised. Otherwise a later RecorderInitialised
 * signal for the same recorder instance makes the binding. AutoRecordEnabled passes through to the
 * editor view model, and change notifications for it come both from its setter and from the
 * recorder's setting-changed event. Disposal ends the signal subscription, detaches the event
 * handler and disposes the editor view model.
 */
using System;
using System.Reactive.Disposables;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation.Recorders;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.SessionBrowser.Properties;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal sealed class RecorderEditorViewModel : DisposableBindableBase
    {
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        private readonly IRecorder recorder;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public RecorderEditorViewModel(
            ILogger logger, 
            ISignalBus signalBus,
            IRecorderEditorService recorderEditorService, 
            IRecorder recorder)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.recorder = recorder;

            this.EditorViewModel = recorderEditorService.CreateViewModel(recorder);
            this.EditorView = (System.Windows.FrameworkElement)recorderEditorService.CreateView(recorder);
            // If either registration is missing, construction stops with an exception whose
            // message names the recorder's runtime type.
            if (this.EditorView == null || this.EditorViewModel == null)
            {
                throw new ArgumentNullException(
                    "editor", 
                    $"Missing editor registration. For recorder: {this.recorder.GetType()}");
            }

            this.recorder.RecorderSettingChanged += this.HandleRecorderSettingChanged;
            // The subscription is kept in disposables, so that disposing this object ends it.
            this.disposables.AddSubscriptionOnUiThread<RecorderInitialised>(this.signalBus, this.HandleRecorderInitialised);

            // When the editor is not yet initialised, binding waits until
            // HandleRecorderInitialised sets DataContext after the matching signal arrives.
            if (this.EditorViewModel.IsInitialised)
            {
                this.EditorView.DataContext = this.EditorViewModel;
            }
        }

        public System.Windows.FrameworkElement EditorView { get; }

        public RecorderViewModelBase EditorViewModel { get; }

        public bool AutoRecordEnabled
        {
            get => this.EditorViewModel.AutoRecordEnabled;
            set => this.SetAndValidateAutoRecordEnabled(value);
        }

        protected override void OnDisposeManagedResources()
        {
            this.disposables.Dispose();
            this.recorder.RecorderSettingChanged -= this.HandleRecorderSettingChanged;
            // The editor view model is disposed here, so this wrapper owns it for its whole
            // lifetime.
            this.EditorViewModel.Dispose();
        }

        private void SetAndValidateAutoRecordEnabled(bool value)
        {
            // The value is written first and then read back. If the editor view model rejects or
            // changes it, the mismatch is logged and sent as an error message.
            this.EditorViewModel.AutoRecordEnabled = value;

            // This can produce errors when someone puts together a bad enable lambda in one of the implementations. It's easier to fix it up here than to patch all the
            // recorders.
            if (this.EditorViewModel.AutoRecordEnabled != value)
            {
                // There was a problem. They clearly didn't get the notifications right.
                string error = string.Format(Resources.RecorderConfigurationInvalidErrorMessage, this.recorder.Name);
                this.logger.Error(error);
                this.signalBus.SendErrorMessage(error);
            }

            // Raised in both cases, so a binding that pushed a rejected value reads back the state
            // the editor actually holds.
            this.OnPropertyChanged(nameof(this.AutoRecordEnabled));
        }

        private void HandleRecorderSettingChanged(object sender, ValueChangedEventArgs<string> e)
        {
            // NewValue carries the name of the changed setting, and only the AutoRecordEnabled
            // setting is relayed.
            if (e.NewValue == nameof(IRecorder.AutoRecordEnabled))
            {
                // There are two different "instances" of the AutoRecordEnabled we must listen for.
                this.OnPropertyChanged(nameof(this.AutoRecordEnabled));
            }
        }

        private void HandleRecorderInitialised(RecorderInitialised e)
        {
            // Signals from other recorders are ignored by comparing instance identifiers.
            if (e.Recorder.InstanceIdentifier == this.recorder.InstanceIdentifier)
            {
                // Skips the assignment when the constructor has already bound the view.
                if (this.EditorView.DataContext != this.EditorViewModel)
                {
                    this.EditorView.DataContext = this.EditorViewModel;
                }
            }
        }
    }
}
