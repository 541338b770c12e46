/*
 * Wraps one recorder for the recorder list and hands auto-record and persistence-level changes to
 * an editor view model created for it, which may be absent. Removal asks the user to confirm and
 * lists the composite session containers the recorder is mapped into. Once confirmed, it deletes
 * those mappings and sends signals that drop the recorder. A RecorderUpdated subscription on the
 * signal bus refreshes the auto-record binding when this recorder is changed elsewhere.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Recorders;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.SessionBrowser.Properties;
using System;
using System.ComponentModel;
using System.Linq;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
  public sealed class RecorderItemViewModel : DisposableWrapperViewModel<IRecorder>
  {
    private readonly IDialogProvider dialogProvider;

    private readonly IViewService viewService;

    private readonly ILogger logger;

    private readonly ISignalBus signalBus;

    private readonly IRecorderTypeController recorderTypeController;

    private readonly IRecordersMappingManager recordersMappingManager;

    private readonly ISessionService sessionService;

    public RecorderItemViewModel(IRecorderEditorService recorderEditorService, IRecorderTypeController recorderTypeController, IRecordersMappingManager recordersMappingManager, IRecorder recorder, ISessionService sessionService, IDialogProvider dialogProvider, IViewService viewService, ILogger logger, ISignalBus signalBus)
      : base(recorder)
    {
      this.dialogProvider = dialogProvider;
      this.viewService = viewService;
      this.logger = logger;
      this.signalBus = signalBus;
      this.recorderTypeController = recorderTypeController;
      this.recordersMappingManager = recordersMappingManager;
      this.sessionService = sessionService;

      // The editor service can return null for a recorder type with no editor. In that case
      // editing is disabled, AutoRecordEnabled reads false, and the persistence-level methods
      // change nothing but still raise notifications.
      RecorderViewModelBase = recorderEditorService.CreateViewModel(recorder);
      if (RecorderViewModelBase == null)
      {
        this.logger.Trace($"Missing editor registration. For recorder: {Model.GetType()}");
      }

      RemoveCommand = new DelegateCommand(RemoveRecorder);
      // The can-execute predicate keeps the edit command disabled when no editor view model was
      // created.
      EditCommand = new DelegateCommand(EditRecorder, () => RecorderViewModelBase != null);
      // Every recorder update on the bus reaches this handler, and it filters on the recorder's
      // instance identifier.
      signalBus.Subscribe<RecorderUpdated>(HandleRecorderUpdated);
    }

    public DelegateCommand EditCommand { get; set; }

    public DelegateCommand RemoveCommand { get; set; }

    public RecorderViewModelBase RecorderViewModelBase { get; }

    public PersistenceLevel PersistenceLevel => Model.PersistenceLevel;

    public bool AutoRecordEnabled
    {
      get => RecorderViewModelBase?.AutoRecordEnabled ?? false;
      set
      {
        // An unchanged value returns early, so no write, error or notification happens.
        if (AutoRecordEnabled == value)
        {
          return;
        }

        RecorderViewModelBase?.AutoRecordEnabled = value;

        // A read-back that still differs means the editor did not take the value, or no editor
        // exists. The error is then logged and also sent over the signal bus, and the notification
        // below still fires so the UI shows the real state again.
        if (AutoRecordEnabled != value)
        {
          string errorMessage = string.Format(Resources.RecorderConfigurationInvalidErrorMessage, Model.Name);
          logger.Error(errorMessage);
          signalBus.SendErrorMessage(errorMessage);
        }

        OnPropertyChanged(nameof(AutoRecordEnabled));
      }
    }

    public void AddPersistenceLevel(PersistenceLevel persistenceLevel)
    {
      RecorderViewModelBase?.AddPersistenceLevel(persistenceLevel);
      OnPropertyChanged(new PropertyChangedEventArgs(nameof(PersistenceLevel)));
    }

    public void RemovePersistenceLevel(PersistenceLevel persistenceLevel)
    {
      RecorderViewModelBase?.RemovePersistenceLevel(persistenceLevel);
      OnPropertyChanged(new PropertyChangedEventArgs(nameof(PersistenceLevel)));
    }

    /// <summary>
    /// Only the editor view model is disposed here; the wrapped recorder is left alone.
    /// </summary>
    protected override void OnDisposeManagedResources()
    {
      RecorderViewModelBase?.Dispose();
    }

    private void RemoveRecorder()
    {
      var instanceId = Model.InstanceIdentifier;
      var mappings = recordersMappingManager.GetMappings(instanceId);
      // One entry per composite session container. For example, three mappings, two in container A
      // and one in container B, give "A" (2) and "B" (1).
      string[] compositeSessionItems = mappings
        .GroupBy(m => m.CompositeSessionContainerId)
        .Select(GetCompositeSessionItem)
        .ToArray();
      // No mappings show the None text in the confirmation message.
      string compositeSessionItemsString = compositeSessionItems.Any() ? string.Join(", ", compositeSessionItems) : Resources.NoneText;

      string message = string.Format(
        Resources.StopCurrentRecording,
        Model.Name,
        Model.RecorderState,
        compositeSessionItemsString);

      // Any answer other than Yes cancels the removal with nothing changed.
      var result = dialogProvider.ShowYesNoMessageBox(message, null);
      if (result != DialogResult.Yes)
      {
        return;
      }

      // Mappings are deleted only when at least one container group was found.
      if (compositeSessionItems.Any())
      {
        recordersMappingManager.DeleteMappings(instanceId);
      }

      // Two signals are sent: one removes the recorder itself, the other removes it from the
      // workbook by instance identifier.
      signalBus.Send(new RemoveRecorder(Model));
      signalBus.Send(new RemoveRecorderFromWorkbook(Model.InstanceIdentifier));
    }

    /// <summary>
    /// The group key is matched against the session service's composite session container
    /// controllers. If no controller matches, the result is an empty string, which still counts as
    /// an entry when joined.
    /// </summary>
    private string GetCompositeSessionItem(IGrouping<Guid, IRecorderMappingItem> group)
    {
      var compositeSessionContainerController = sessionService.CompositeSessionContainerControllers.FirstOrDefault(c => c.InstanceIdentifier == group.Key);
      if (compositeSessionContainerController == null)
      {
        return string.Empty;
      }

      return $"\"{compositeSessionContainerController.DisplayName}\" ({group.Count()})";
    }

    private void EditRecorder()
    {
      viewService.OpenDialogWindow(LayoutSettingCategories.RecorderWindow, new Parameter<IRecorderTypeController>(recorderTypeController), new Parameter<IRecorder>(Model));
    }

    private void HandleRecorderUpdated(RecorderUpdated payload)
    {
      if (Model.InstanceIdentifier == payload.Recorder.InstanceIdentifier)
      {
        OnPropertyChanged(nameof(AutoRecordEnabled));
      }
    }
  }
}
