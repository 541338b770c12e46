/*
 * Builds the list of recorder item view models for the recorders service's current persistence
 * level and keeps it in step with RecorderAdded and RecorderRemoved signals. Both handlers change
 * the collection under one lock. That lock is also registered with WPF collection synchronization,
 * so bound views read the collection under the same lock. Item view models are created through
 * CreateRecorder and disposed when removed or when this view model is disposed.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Recorders;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
  internal sealed class RecordersViewModel : BindableBase, IDisposable
  {
    private readonly IDialogProvider dialogProvider;

    private readonly ILogger logger;

    private readonly IRecorderEditorService recorderEditorService;

    private readonly IRecordersMappingManager recordersMappingManager;

    private readonly ISessionService sessionService;

    private readonly ISignalBus signalBus;

    private readonly IViewService viewService;

    private readonly IRecordersService recordersService;

    private readonly object recordersUpdateLock = new();

    private bool isExpanded;

    public RecordersViewModel(IRecordersService recordersService, IRecorderEditorService recorderEditorService, IRecordersMappingManager recordersMappingManager, ISessionService sessionService, IViewService viewService, IDialogProvider dialogProvider, ILogger logger, ISignalBus signalBus)
    {
      this.recorderEditorService = recorderEditorService;
      this.recordersMappingManager = recordersMappingManager;
      this.sessionService = sessionService;
      this.viewService = viewService;
      this.dialogProvider = dialogProvider;
      this.logger = logger;
      this.signalBus = signalBus;
      this.recordersService = recordersService;

      this.signalBus.Subscribe<RecorderAdded>(HandleRecorderAdded);
      this.signalBus.Subscribe<RecorderRemoved>(HandleRecorderRemoved);

      // This query is never materialised, so each enumeration builds fresh RecorderTypeViewModel
      // instances for the controllers ordered by name.
      RecorderTypeControllers = recordersService.RecorderTypeControllers
        .ToList()
        .OrderBy(c => c.Name)
        .Select(c => new RecorderTypeViewModel(recordersService, viewService, c));

      // Recorders from all types are filtered to the current persistence level and sorted by their
      // Index. Because OrderBy is stable, equal indexes keep the type-name order.
      Recorders = new ObservableCollection<RecorderItemViewModel>(
        recordersService.RecorderTypeControllers
        .OrderBy(c => c.Name)
        .SelectMany(c => c
          .Recorders
          .Where(r => r.HasPersistenceLevel(this.recordersService.PersistenceLevel))
          .Select(r => new { TypeController = c, Recorder = r }))
        .OrderBy(x => x.Recorder.Index)
        .Select(x => CreateRecorder(x.TypeController, x.Recorder))
      );

      // Registers the lock so WPF bindings take it while reading the collection, which matches the
      // locks in the add and remove handlers.
      BindingOperations.EnableCollectionSynchronization(Recorders, recordersUpdateLock);
    }

    public bool IsExpanded
    {
      get => isExpanded;
      set => SetProperty(ref isExpanded, value);
    }

    public ObservableCollection<RecorderItemViewModel> Recorders { get; }

    public IEnumerable<RecorderTypeViewModel> RecorderTypeControllers { get; }

    public void Dispose()
    {
      foreach (var recorder in Recorders)
      {
        recorder.TryDispose();
      }
    }

    public RecorderItemViewModel CreateRecorder(IRecorderTypeController typeController, IRecorder recorder)
    {
      return new RecorderItemViewModel(recorderEditorService, typeController, recordersMappingManager, recorder, sessionService, dialogProvider, viewService, logger, signalBus);
    }

    private void HandleRecorderAdded(RecorderAdded payload)
    {
      // Recorders without the current persistence level are ignored, including for the workbook
      // signal.
      if (!payload.Recorder.HasPersistenceLevel(recordersService.PersistenceLevel))
      {
        return;
      }

      // Only at the user-recorders level is the new recorder also sent to the workbook, and this
      // happens before the duplicate check.
      if (recordersService.PersistenceLevel == PersistenceLevel.UserRecorders)
      {
        signalBus.Send(new AddRecorderToWorkbook(payload.Recorder));
      }

      lock (recordersUpdateLock)
      {
        var existingRecorder = Recorders.SingleOrDefault(r => r.Model.InstanceIdentifier == payload.Recorder.InstanceIdentifier);
        if (existingRecorder != null)
        {
          // already added
          return;
        }

        var newRecorderViewModel = CreateRecorder(payload.RecorderTypeController, payload.Recorder);
        // The recorder's Index is clamped to the end of the list. For example, Index 7 with 3
        // items inserts at position 3.
        int insertIndex = payload.Recorder.Index > Recorders.Count ? Recorders.Count : payload.Recorder.Index;
        Recorders.Insert(insertIndex, newRecorderViewModel);
      }
      // Expands the view only after a recorder was actually inserted, since a duplicate returns
      // earlier.
      IsExpanded = true;
    }

    private void HandleRecorderRemoved(RecorderRemoved payload)
    {
      RecorderItemViewModel recorder;
      lock (recordersUpdateLock)
      {
        recorder = Recorders.FirstOrDefault(vm => vm.Model.InstanceIdentifier == payload.Recorder.InstanceIdentifier);
        Recorders.Remove(recorder);
      }
      // Disposal happens outside the lock, after the item has left the collection.
      recorder.TryDispose();
    }
  }
}
