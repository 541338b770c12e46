using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Recorders;
using System;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
  /// <summary>
  /// Represents manager that handles recorder state
  /// </summary>
  internal sealed class RecorderMappingViewModel : DisposableWrapperViewModel<RecorderMappingModel>, IRecorderMappingViewModel
  {
    /// <summary>
    /// Kept so a replacement mapping model can be tied to the same composite session.
    /// </summary>
    private readonly CompositeSessionIdentifier compositeSessionIdentifier;

    private readonly IRecordersMappingManager recordersMappingManager;

    private RecorderMode mode;

    private bool promoteToPrimary;

    private AtlasColor recorderColor;

    /// <summary>
    /// Initializes a new instance of the <see cref="RecorderMappingViewModel"/> class.
    /// </summary>
    /// <param name="recorder">The recorder</param>
    /// <param name="model">The <see cref="RecorderMappingModel"/> that represents the recorder mode</param>
    /// <param name="compositeSessionContainerIdentifier">The id of the composite session container</param>
    /// <param name="compositeSessionIdentifier">The id of the composite session</param>
    /// <param name="recordersMappingManager">The RecordersMappingManager</param>
    public RecorderMappingViewModel(IRecorder recorder, RecorderMappingModel model, CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier, IRecordersMappingManager recordersMappingManager)
      : base(model)
    {
      this.compositeSessionIdentifier = compositeSessionIdentifier;
      this.recordersMappingManager = recordersMappingManager;

      // Backing fields start from the model so the first setter call that changes a value is the
      // only one that reaches the mapping manager.
      mode = Model.Mode;
      recorderColor = Model.RecorderColor;
      promoteToPrimary = Model.PromoteToPrimary;
      // Constructing the view model registers its mapping; disposing it deletes that mapping
      // again.
      this.recordersMappingManager.AddMapping(compositeSessionContainerIdentifier, Model);

      Recorder = recorder;
      SubscribeToRecorderEvents();
    }

    /// <summary>
    /// Gets or sets the mode.
    /// </summary>
    public RecorderMode Mode
    {
      get => mode;
      set
      {
        // The mapping manager is updated only when the value really changes.
        if (SetProperty(ref mode, value))
        {
          recordersMappingManager.UpdateMode(Model, mode);
        }
      }
    }

    public bool PromoteToPrimary
    {
      get => promoteToPrimary;
      set
      {
        if (SetProperty(ref promoteToPrimary, value))
        {
          recordersMappingManager.UpdatePromoteToPrimary(Model, promoteToPrimary);
        }
      }
    }

    /// <summary>
    /// Gets the recorder this record view model represents.
    /// </summary>
    public IRecorder Recorder { get; private set; }

    /// <summary>
    /// Gets or sets the recorder color.
    /// </summary>
    public AtlasColor RecorderColor
    {
      get => recorderColor;
      set
      {
        if (SetProperty(ref recorderColor, value))
        {
          recordersMappingManager.UpdateRecorderColor(Model, recorderColor);
        }
      }
    }

    /// <summary>
    /// Gets the recorder name.
    /// </summary>
    public string RecorderName => Recorder.Name;

    /// <summary>
    /// Gets the state of this recorder.
    /// </summary>
    public DataSourceState RecorderState => Recorder.RecorderState.GetRecorderDataSourceState();

    RecorderMappingModel IRecorderMappingViewModel.Model => Model;

    /// <summary>
    /// Updates the composite session identifier.
    /// </summary>
    /// <param name="instanceIdentifier">The new <see cref="CompositeSessionIdentifier"/> value</param>
    public void UpdateCompositeSession(CompositeSessionIdentifier instanceIdentifier)
    {
      recordersMappingManager.UpdateCompositeSession(Model, instanceIdentifier);
    }

    /// <summary>
    /// Updates state of recorder.
    /// </summary>
    public void UpdateRecorderState()
    {
      OnPropertyChanged(nameof(RecorderState));
    }

    protected override void OnDisposeManagedResources()
    {
      UnSubscribeFromRecorderEvents();
      recordersMappingManager.DeleteMapping(Model);
    }

    internal void ReplaceRecorder(IRecorder recorder)
    {
      // Handlers are detached from the old recorder before the reference is swapped, so the old
      // recorder no longer raises name changes here.
      UnSubscribeFromRecorderEvents();

      Recorder = recorder;

      // A null recorder drops the mapping and leaves Recorder null with no subscription.
      if (recorder == null)
      {
        // we can not replace recorder with null so we just remove this mapping
        recordersMappingManager.DeleteMapping(Model);
        return;
      }

      // The old model is needed for ReplaceMapping after Model is reassigned.
      var oldModel = Model;

      var mode = Model.Mode;
      var recorderColor = Model.RecorderColor;
      var promoteToPrimary = Model.PromoteToPrimary;

      // The new model carries the mode, colour and primary flag over, changing only the recorder
      // id.
      Model = new RecorderMappingModel
      {
        RecorderId = recorder.InstanceIdentifier,
        Mode = mode,
        CompositeSessionIdentifier = (Guid)compositeSessionIdentifier,
        RecorderColor = recorderColor,
        PromoteToPrimary = promoteToPrimary,
      };

      recordersMappingManager.ReplaceMapping(oldModel, Model);

      SubscribeToRecorderEvents();
    }

    private void HandleRecorderSettingChanged(object sender, ValueChangedEventArgs<string> e)
    {
      OnPropertyChanged(nameof(RecorderName));
    }

    private void SubscribeToRecorderEvents()
    {
      // Raised by the recorder; unsubscribed on dispose and on replacement.
      Recorder.RecorderSettingChanged += HandleRecorderSettingChanged;
    }

    private void UnSubscribeFromRecorderEvents()
    {
      if (Recorder != null)
      {
        Recorder.RecorderSettingChanged -= HandleRecorderSettingChanged;
      }
    }
  }
}
