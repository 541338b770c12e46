using System.Linq;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Api.Presentation.Recorders
{
    /// <summary>
    /// A recorder as the status bar and recorder lists show it: its editor view model, auto-record switch, and the
    /// commands that edit it (its editor window) and remove it (after the user agreed, naming the sets it records into).
    /// </summary>
    public sealed class RecorderItemViewModel : DisposableWrapperViewModel<IRecorder>
    {
        // The name under which the session browser (046) registers the recorder editor window.
        private const string RecorderWindowName = "RecorderEditor";
        private readonly IRecordersMappingManager recordersMappingManager;
        private readonly ISessionService sessionService;
        private readonly IDialogProvider dialogProvider;
        private readonly IViewService viewService;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;

        public RecorderItemViewModel(IRecorderEditorService recorderEditorService, IRecordersMappingManager recordersMappingManager, IRecorder recorder,
            ISessionService sessionService, IDialogProvider dialogProvider, IViewService viewService, ILogger logger, ISignalBus signalBus)
            : base(recorder)
        {
            this.recordersMappingManager = recordersMappingManager;
            this.sessionService = sessionService;
            this.dialogProvider = dialogProvider;
            this.viewService = viewService;
            this.logger = logger;
            this.signalBus = signalBus;

            // A recorder type without a registered editor has none; the edit command stays disabled then.
            RecorderViewModelBase = recorderEditorService.CreateViewModel(recorder);
            if (RecorderViewModelBase == null)
            {
                logger.Trace($"Missing editor registration. For recorder: {recorder.GetType()}");
            }

            RemoveCommand = new DelegateCommand(RemoveRecorder);
            EditCommand = new DelegateCommand(EditRecorder, () => RecorderViewModelBase != null);
        }

        public RecorderViewModelBase RecorderViewModelBase { get; }

        public DelegateCommand EditCommand { get; }

        public DelegateCommand RemoveCommand { get; }

        public bool AutoRecordEnabled
        {
            get => Model.AutoRecordEnabled;
            set
            {
                if (Model.AutoRecordEnabled == value)
                {
                    return;
                }

                Model.AutoRecordEnabled = value;
                OnPropertyChanged(nameof(AutoRecordEnabled));
            }
        }

        protected override void OnDisposeManagedResources()
        {
            RecorderViewModelBase?.Dispose();
            base.OnDisposeManagedResources();
        }

        private void EditRecorder()
        {
            viewService.OpenWindow(RecorderWindowName, new Parameter<IRecorder>(Model));
        }

        private void RemoveRecorder()
        {
            var sets = recordersMappingManager.GetMappings()
                .Where(m => m.RecorderId == Model.InstanceIdentifier)
                .GroupBy(m => m.CompositeSessionContainerId)
                .Select(g => sessionService.CompositeSessionContainerControllers.FirstOrDefault(c => c.InstanceIdentifier.Value == g.Key))
                .Where(c => c != null)
                .Select(c => $"\"{c.DisplayName}\"")
                .ToList();
            var message = $"Remove the recorder '{Model.Name}' ({Model.RecorderState})?" +
                          (sets.Count > 0 ? $" It records into {string.Join(", ", sets)}." : string.Empty);
            if (dialogProvider.ShowYesNoMessageBox(message) != DialogResult.Yes)
            {
                return;
            }

            logger.Information($"Recorder '{Model.Name}' removed");
            signalBus.Send(new RecorderRemoved(Model));
        }
    }
}
