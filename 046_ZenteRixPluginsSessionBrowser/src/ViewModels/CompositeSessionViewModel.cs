/*
 * Presents one composite session as a node in a session tree. It wraps a composite session
 * controller, or else a recorder mapping or a plain summary when no controller is loaded, and
 * lists the controller's underlying and associated sessions as child view models. The three public
 * constructors all chain into the private one, which stores the services, subscribes to the
 * container's primary-change event and the file session service events, and creates the commands.
 * Assigning CompositeSessionController moves the controller event subscriptions over and queues
 * property notifications on the dispatcher. UpdateChildSessions then reconciles Children against
 * the controller's sessions. Recorder mappings dropped on the node become mapping view models
 * registered in the container model, and disposal undoes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Platform.Data.Sessions;
using ZenteRix.Plugins.SessionBrowser.Extensions;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Properties;
using SELNEVO.Core;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
  /// <summary>
  /// Acts as a drop target for recorder mappings and as a composite session node whose aggregate
  /// times, identifier and fastest lap are drawn from its children unless the mode is Compute.
  /// </summary>
  internal sealed class CompositeSessionViewModel : SetSessionSummaryViewModel, IDroppable, ICompositeSessionViewModel
  {
    /// <summary>
    /// Set only by the constructor that takes a summary plus associates; HasAssociates falls back
    /// to it when no loaded controller reports associates.
    /// </summary>
    private readonly IList<ISessionSummary> associatedSessionSummaries;
    private readonly ICompositeSessionContainerController compositeSessionContainerController;
    private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
    private readonly IFileSessionService fileSessionService;
    private readonly ISessionSummaryService sessionSummaryService;
    private readonly ILogger logger;
    /// <summary>
    /// Set only by the recorder-mapping constructor and null otherwise, which is why
    /// TryRemoveRecorderBehaviour reads it with a null-conditional.
    /// </summary>
    private readonly IRecordersMappingManager recordersMappingManager;
    private readonly IRecordersService recordersService;
    private readonly ISignalBus signalBus;
    private readonly IViewModelsFactory viewModelFactory;

    /// <summary>
    /// Drop casts its payload to RecorderMappingModel, so this list must stay in step with that
    /// cast.
    /// </summary>
    private static readonly Type[] SupportedDropTypes = { typeof(RecorderMappingModel) };

    /// <summary>
    /// Builds a node that holds only a recorder mapping: the chained call passes a null controller,
    /// so AssignLoadedSession is skipped and only the mapping view model is created.
    /// </summary>
    public CompositeSessionViewModel(ICompositeSessionContainerController compositeSessionContainerController, IRecordersService recordersService, ILogger logger, ISignalBus signalBus, IViewModelsFactory viewModelFactory, IFileSessionService fileSessionService, IRecordersMappingManager recordersMappingManager, IDispatcherSchedulerProvider dispatcherSchedulerProvider, ISessionSummaryService sessionSummaryService, RecorderMappingModel recorderMapping)
      : this(compositeSessionContainerController, null, recordersService, logger, signalBus, viewModelFactory, fileSessionService, dispatcherSchedulerProvider, sessionSummaryService, recorderMapping, true)
    {
      // Assigned after the chained constructor has finished; nothing on the private constructor's
      // path reads this field.
      this.recordersMappingManager = recordersMappingManager;
      AssignSessionSummary();
      Level = 0;
    }

    /// <summary>
    /// Builds a node for a summary that has no loaded controller; its associated summaries are kept
    /// so that HasAssociates can report them.
    /// </summary>
    public CompositeSessionViewModel(ICompositeSessionContainerController compositeSessionContainerController, ISessionSummary sessionSummary, IList<ISessionSummary> associatedSessionSummaries, IRecordersService recordersService, ILogger logger, ISignalBus signalBus, IViewModelsFactory viewModelFactory, IFileSessionService fileSessionService, IDispatcherSchedulerProvider dispatcherSchedulerProvider, ISessionSummaryService sessionSummaryService)
      : this(compositeSessionContainerController, null, recordersService, logger, signalBus, viewModelFactory, fileSessionService, dispatcherSchedulerProvider, sessionSummaryService, null, true)
    {
      this.sessionSummaryService = sessionSummaryService;
      // Both assignments run after the private constructor, so the chained setup never sees this
      // summary or these associates.
      this.associatedSessionSummaries = associatedSessionSummaries;
      SessionSummary = sessionSummary;
    }

    /// <summary>
    /// Builds a node for a loaded composite session; the flag decides whether AssignLoadedSession
    /// looks up an existing recorder mapping for it in the container model.
    /// </summary>
    public CompositeSessionViewModel(ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController compositeSessionController, bool canAddRecorderFromCompositeSession, IRecordersService recordersService, ILogger logger, ISignalBus signalBus, IViewModelsFactory viewModelFactory, IFileSessionService fileSessionService, IDispatcherSchedulerProvider dispatcherSchedulerProvider, ISessionSummaryService sessionSummaryService)
      : this(compositeSessionContainerController, compositeSessionController, recordersService, logger, signalBus, viewModelFactory, fileSessionService, dispatcherSchedulerProvider, sessionSummaryService, null, canAddRecorderFromCompositeSession)
    {
    }

    /// <summary>
    /// Serialises the synchronous reconcile in UpdateChildSessions.
    /// </summary>
    private readonly object updateChildSessionsLock = new object();

    private CompositeSessionViewModel(ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController compositeSessionController, IRecordersService recordersService, ILogger logger, ISignalBus signalBus, IViewModelsFactory viewModelFactory, IFileSessionService fileSessionService, IDispatcherSchedulerProvider dispatcherSchedulerProvider, ISessionSummaryService sessionSummaryService, RecorderMappingModel recorderMappingModel, bool canAddRecorderFromCompositeSession)
      : base(signalBus, null, dispatcherSchedulerProvider)
    {
      // The setter runs while dispatcherSchedulerProvider is still null, so its queued
      // notifications are skipped here; the controller event subscriptions are still made.
      CompositeSessionController = compositeSessionController;
      // The backing field is written directly, so no change notification is raised and nothing is
      // written back to the controller; with no controller the mode is UseForAnalysis.
      compositeSessionMode = CompositeSessionController?.CompositeSessionMode ?? CompositeSessionMode.UseForAnalysis;
      this.compositeSessionContainerController = compositeSessionContainerController;
      // Removed again in OnDisposeManagedResources; the container controller is the only
      // dependency used here without a null check.
      this.compositeSessionContainerController.PrimaryCompositeSessionChanged += HandleCompositeSessionControllerPrimarySessionChanged;
      this.recordersService = recordersService;
      this.logger = logger;
      this.signalBus = signalBus;
      this.viewModelFactory = viewModelFactory;
      this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
      this.fileSessionService = fileSessionService;
      this.sessionSummaryService = sessionSummaryService;
      if (CompositeSessionController != null)
      {
        // Sets SessionSummary and the controller and builds the children before the commands and
        // service subscriptions below exist.
        AssignLoadedSession(compositeSessionController, canAddRecorderFromCompositeSession);
      }
      if (recorderMappingModel != null)
      {
        // Writes the backing field, bypassing the setter, so no Color notification is raised
        // during construction.
        recorderMapping = InitialiseRecorderBehaviour(recorderMappingModel);
      }
      ChangeCompositeSessionTypeCommand = new DelegateCommand(ExecuteChangeCompositeSessionTypeCommand);
      ToggleSessionEnabledCommand = new DelegateCommand(HandleToggleSessionEnabledExecuted);
      // These subscriptions last for the object's lifetime and are released only on dispose.
      SubscribeToSessionServiceEvents();
    }

    /// <summary>
    /// True when any loaded session controller has loaded associates, or else when the
    /// constructor-supplied associate list is non-empty.
    /// </summary>
    private bool HasAssociates
    {
      get
      {
        // The negated null test skips the controller check when there is no controller or its
        // session list is null.
        if (!(CompositeSessionController?.SessionControllers == null) && CompositeSessionController.SessionControllers.Any(x => x.LoadedAssociates.Count > 0))
        {
          return true;
        }
        // Comparing with true maps a null list to false.
        return associatedSessionSummaries?.Any() == true;
      }
    }
    /// <summary>
    /// Nullable and true by default; the toggle command sends the inverse, treating null as false,
    /// so null requests enabled.
    /// </summary>
    private bool? isEnabled = true;
    public bool? IsEnabled
    {
      get => isEnabled;
      set => SetProperty(ref isEnabled, value);
    }

    public DelegateCommand ToggleSessionEnabledCommand { get; }

    /// <summary>
    /// Serves "State" and "Color" for indexer bindings; the CompositeSessionController setter
    /// raises "[State]" so these bindings refresh. State is null when no controller is assigned.
    /// </summary>
    public override object this[string propertyName]
    {
      get
      {
        switch (propertyName)
        {
          case "State":
            return CompositeSessionController?.State.ToString();
          case "Color":
            return Color;
        }
        return base[propertyName];
      }
    }
    public AtlasColor[] AvailableColors => AtlasColors.AtlasSystemColoursOrdered;

    public DelegateCommand ChangeCompositeSessionTypeCommand { get; }

    /// <summary>
    /// The precedence is controller colour, then recorder mapping colour, then AtlasColor.Default.
    /// </summary>
    public AtlasColor Color
    {
      get
      {
        return CompositeSessionController != null ? CompositeSessionController.Color
          : RecorderMapping != null ? RecorderMapping.RecorderColor
          : AtlasColor.Default;
      }
      // Stores the value only through a controller; in every case it ends colour editing by
      // clearing IsEditingColor.
      set
      {
        if (CompositeSessionController != null)
        {
          CompositeSessionController.Color = value;
          OnPropertyChanged("Color");
        }
        IsEditingColor = false;
      }
    }

    private ICompositeSessionController compositeSessionController;
    public ICompositeSessionController CompositeSessionController
    {
      get => compositeSessionController;
      // Detaches handlers from the old controller before storing the new one, so a replaced
      // controller keeps no references to this node.
      private set
      {
        UnsubscribeFromCompositeSessionEvent();
        compositeSessionController = value;
        SubscribeToCompositeSessionEvents();
        // The three notifications are queued on the dispatcher rather than raised inline; while
        // the provider is unset they are not raised at all.
        dispatcherSchedulerProvider?.Dispatcher.Schedule(() =>
        {
          OnPropertyChanged(nameof(IsPrimary));
          OnPropertyChanged("[State]");
          OnPropertyChanged(nameof(Color));
        });
      }
    }
    private int? compositeSessionCount;
    /// <summary>
    /// Null when there are zero or one children, so a count is shown only for real composites.
    /// </summary>
    public int? CompositeSessionCount
    {
      get => compositeSessionCount;
      set => SetProperty(ref compositeSessionCount, value);
    }

    private CompositeSessionMode compositeSessionMode;
    public CompositeSessionMode CompositeSessionMode
    {
      get => compositeSessionMode;
      set
      {
        // SetProperty returns true only on an actual change, and only then is the mode pushed to
        // the controller.
        if (SetProperty(ref compositeSessionMode, value) && CompositeSessionController != null)
        {
          CompositeSessionController.CompositeSessionMode = value;
        }
      }
    }

    public Type[] DataTypes => SupportedDropTypes;

    public bool HasRecorder => RecorderMapping != null;

    /// <summary>
    /// With one child, its identifier is returned. With several, the first child's identifier is
    /// returned if every child's identifier starts with it, ignoring case: "Race1" and "race1_b"
    /// give "Race1", while "Race1" and "Quali" give Resources.MultipleSessions.
    /// </summary>
    public override string Identifier
    {
      get
      {
        if (!Children.Any())
        {
          return base.Identifier;
        }
        var firstChildIdentifier = Children.Cast<SessionSummaryViewModelBase>().First().Identifier;
        return Children.Count == 1
          ? firstChildIdentifier
          : Children.Cast<SessionSummaryViewModelBase>().All(s => s?.Identifier != null && s.Identifier.StartsWith(firstChildIdentifier, StringComparison.InvariantCultureIgnoreCase))
            ? firstChildIdentifier
            : Resources.MultipleSessions;
      }
    }

    /// <summary>
    /// Widens the node's own end time to the latest child end: own 100 with children ending at 80
    /// and 150 gives 150; children ending at 80 and 90 keep 100.
    /// </summary>
    public override long? EndTime
    {
      get
      {
        var ourEndTime = base.EndTime;
        // In Compute mode, and when there are no children, the node's own summary values are used
        // without looking at the children.
        if (!Children.Any() || CompositeSessionMode == CompositeSessionMode.Compute)
        {
          return ourEndTime;
        }

        var endTimeChildSession = Children.Cast<SessionSummaryViewModelBase>().OrderByDescending(s => s.EndTime).FirstOrDefault();
        var endTime = endTimeChildSession?.EndTime;
        return endTime.HasValue && endTime > ourEndTime ? endTime : ourEndTime;
      }
    }

    public override string FastestLap
    {
      get
      {
        if (!Children.Any() || CompositeSessionMode == CompositeSessionMode.Compute)
        {
          return base.FastestLap;
        }
        // The controller picks the fastest lap, and the child whose summary key equals that lap's
        // SessionKey supplies the text; this is null when no child matches or there is no
        // controller.
        var fastestLap = CompositeSessionController?.GetFastestLap();
        var fastestSession = Children.Cast<SessionSummaryViewModelBase>().FirstOrDefault(s => s.SessionSummary != null && fastestLap != null && s.SessionSummary.Key == fastestLap.SessionKey);
        return fastestSession?.FastestLap;
      }
    }

    /// <summary>
    /// Taken from the controller's lap list whatever the mode; null with no controller.
    /// </summary>
    public override int? LapCount => CompositeSessionController?.Laps.Count;

    /// <summary>
    /// Mirrors EndTime toward the earlier value: own 100 with children starting at 50 and 120 gives
    /// 50; children starting at 110 and 120 keep 100.
    /// </summary>
    public override long? StartTime
    {
      get
      {
        var ourStartTime = base.StartTime;
        if (!Children.Any() || CompositeSessionMode == CompositeSessionMode.Compute)
        {
          return ourStartTime;
        }

        var startTimeChildSession = Children.Cast<SessionSummaryViewModelBase>().OrderBy(s => s.StartTime).FirstOrDefault();
        var startTime = startTimeChildSession?.StartTime;
        return startTime.HasValue && startTime < ourStartTime ? startTime : ourStartTime;
      }
    }

    /// <summary>
    /// Children "A" and "B" give "A, B"; with no children the base hint is used.
    /// </summary>
    public override string IdentifierHint => Children.Count <= 0 ? base.IdentifierHint : String.Join(", ", Children.Cast<SessionSummaryViewModelBase>().Select(x => x.Identifier));

    private bool isEditingColor;
    public bool IsEditingColor
    {
      get => isEditingColor;
      set => SetProperty(ref isEditingColor, value);
    }

    public bool IsPrimary => CompositeSessionController?.IsPrimary ?? false;

    /// <summary>
    /// Set true by configuration processing steps and false on indexing or error for this node's
    /// session key.
    /// </summary>
    private bool isSsnLoading;
    public bool IsSsnLoading
    {
      get => isSsnLoading;
      set => SetProperty(ref isSsnLoading, value);
    }

    private IRecorderMappingViewModel recorderMapping;
    /// <summary>
    /// Raises Color as well, because Color falls back to the mapping's colour when there is no
    /// controller.
    /// </summary>
    public IRecorderMappingViewModel RecorderMapping
    {
      get => recorderMapping;
      set
      {
        if (SetProperty(ref recorderMapping, value))
        {
          OnPropertyChanged(new PropertyChangedEventArgs("Color"));
        }
      }
    }

    private string ssnLoadingProgressInfo;
    public string SsnLoadingProgressInfo
    {
      get => ssnLoadingProgressInfo;
      set => SetProperty(ref ssnLoadingProgressInfo, value);
    }

    /// <summary>
    /// Only reconciles the children against the current controller's session list.
    /// </summary>
    public void AddLoadedSession()
    {
      UpdateChildSessions();
    }

    /// <summary>
    /// The order matters: the summary comes from the new controller's first session, any existing
    /// mapping is re-pointed, the controller is swapped, all bindings refresh, then children are
    /// rebuilt and the mapping is looked up.
    /// </summary>
    public void AssignLoadedSession(ICompositeSessionController compositeSessionController, bool canAddRecorderFromCompositeSession)
    {
      var representativeController = compositeSessionController?.SessionControllers.FirstOrDefault();
      // A null controller, or one with no sessions, clears SessionSummary here.
      SessionSummary = representativeController?.SessionSummary ?? null;
      if (RecorderMapping != null)
      {
        // Points the existing mapping at the new composite session id, or at the default id when
        // the session is being cleared.
        RecorderMapping.UpdateCompositeSession(compositeSessionController?.InstanceIdentifier ?? default(CompositeSessionIdentifier));
      }
      CompositeSessionController = compositeSessionController;
      // An empty property name tells bindings that every property may have changed.
      OnPropertyChanged(string.Empty);
      UpdateChildSessions();
      if (canAddRecorderFromCompositeSession)
      {
        // Does nothing when the controller is null, so a clear does not bring back a mapping.
        InitialiseRecorderMappingForCompositeSession();
      }
    }

    public void AssignSessionSummary(ISessionSummary summary)
    {
      SessionSummary = summary;
    }

    public void ClearAssignedSession()
    {
      // With a null controller, UpdateChildSessions removes no children and AddUnderlyingSessions
      // adds none.
      AssignLoadedSession(null, true);
      IsRemoving = false;
    }

    /// <summary>
    /// Three children minus one leaves two; two minus one leaves one, which is then removed as
    /// well, so the node never keeps a single child row, matching AddUnderlyingSessions.
    /// </summary>
    public void RemoveChild(SessionSummaryViewModelBase sessionToRemove)
    {
      RemoveAndDisposeChild(sessionToRemove);
      if (Children.Count == 1)
      {
        RemoveAndDisposeChild(Children[0] as SessionSummaryViewModelBase);
      }
      // Refreshes the summary from the controller's first session before children are rebuilt.
      AssignSessionSummary();
      UpdateChildSessions();
    }

    public void RemoveChildren()
    {
      // Takes a snapshot before clearing so each former child can still be unhooked and disposed.
      var children = Children.ToList();
      Children.Clear();
      children.ForEach(x => RemoveAndDisposeChild(x as SessionSummaryViewModelBase));
      AssignSessionSummary();
      UpdateChildSessions();
    }

    /// <summary>
    /// Disposes the mapping view model and removes its model from the container. A
    /// RemoveRecorderFromWorkbook signal follows only when the flag is set and the mapping manager
    /// is missing or reports no other mappings for that recorder.
    /// </summary>
    public void TryRemoveRecorderBehaviour(bool removeRecorderFromWorkbook = true)
    {
      if (HasRecorder)
      {
        var mappingModel = RecorderMapping.Model;
        RecorderMapping.Dispose();
        RecorderMapping = null;
        compositeSessionContainerController.CompositeSessionContainerModel.RecorderMappings.Remove(mappingModel);
        var otherMappings = recordersMappingManager?.GetMappings(mappingModel.RecorderId);
        if (removeRecorderFromWorkbook)
        {
          if (otherMappings == null || !otherMappings.Any())
          {
            signalBus.Send(new RemoveRecorderFromWorkbook(mappingModel.RecorderId));
          }
        }
      }
    }

    /// <summary>
    /// Ignores the target and drag-source arguments and always reports success; the payload must be
    /// a RecorderMappingModel.
    /// </summary>
    public bool Drop(object data, IDropTarget dropTarget = null, bool removeDragSource = false)
    {
      AddRecorderMapping((RecorderMappingModel)data);
      return true;
    }

    /// <summary>
    /// The identifier and hint are derived from Children, so any change to the collection must
    /// refresh them.
    /// </summary>
    protected override void HandleChildrenOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
    {
      base.HandleChildrenOnCollectionChanged(sender, notifyCollectionChangedEventArgs);
      OnPropertyChanged(nameof(Identifier));
      OnPropertyChanged(nameof(IdentifierHint));
    }

    /// <summary>
    /// Releases in order the mapping, controller, service and container subscriptions, then the
    /// children. Clearing the controller through its setter runs its unsubscribe step again and
    /// queues notifications, and the child handlers are detached last.
    /// </summary>
    protected override void OnDisposeManagedResources()
    {
      RecorderMapping?.Dispose();
      UnsubscribeFromCompositeSessionEvent();
      UnsubscribeFromSessionServiceEvents();
      compositeSessionContainerController.PrimaryCompositeSessionChanged -= HandleCompositeSessionControllerPrimarySessionChanged;
      foreach (var child in Children)
      {
        (child as SessionSummaryViewModelBase)?.Dispose();
      }
      CompositeSessionController = null;
      foreach (var child in Children.Cast<SessionSummaryViewModelBase>())
      {
        child.PropertyChanged -= HandleChildSessionViewModelPropertyChanged;
      }
      base.OnDisposeManagedResources();
    }

    protected override void OnSessionIdentifierChanged(string newIdentifier)
    {
      base.OnSessionIdentifierChanged(newIdentifier);
      OnPropertyChanged(nameof(IdentifierHint));
    }

    protected override void OnSessionSummaryUpdated()
    {
      base.OnSessionSummaryUpdated();
      OnPropertyChanged(nameof(IdentifierHint));
    }

    /// <summary>
    /// Walks each loaded controller's associate keys and, for any key with no child yet, fetches an
    /// associated summary and adds a child view model for it.
    /// </summary>
    private async Task AddAssociatedSessions()
    {
      if (HasAssociates)
      {
        // Associated rows are linked to the child whose identifier matches this node's summary, or
        // to null if there is none.
        var primarySession = Children.OfType<SessionViewModel>().FirstOrDefault(s => s.Identifier == SessionSummary.Identifier);
        foreach (var loadedController in CompositeSessionController.SessionControllers)
        {
          if (loadedController.LoadedAssociates.Any())
          {
            var underlyingSessionSummary = loadedController.SessionSummary;
            foreach (var loadedAssociate in loadedController.LoadedAssociates)
            {
              if (FindChildSessionSummary(loadedAssociate) == null)
              {
                var associateDetail = underlyingSessionSummary.ExtendedAssociates.FirstOrDefault(x => x.SessionKey == loadedAssociate);
                if (associateDetail == null)
                {
                  // When the summary lists no extended detail for this associate, a fallback
                  // detail is built from the underlying session's own group and key.
                  associateDetail = new ExtendedAssociateDetail
                  {
                    AssociatedGroup = underlyingSessionSummary.Group,
                    SessionKey = underlyingSessionSummary.Key,
                  };
                }
                var sessionSummary = await sessionSummaryService.GetAssociatedSessionSummaryAsync(underlyingSessionSummary, associateDetail, loadedAssociate);
                if (sessionSummary == null)
                {
                  // A null summary ends the whole method, so associates later in the walk are not
                  // added in this pass.
                  return;
                }
                var associatedSessionViewModel = viewModelFactory.CreateAssociatedSessionViewModel(sessionSummary, associateDetail, primarySession);
                // Detached again by RemoveAndDisposeChild.
                associatedSessionViewModel.PropertyChanged += HandleChildSessionViewModelPropertyChanged;
                Children.Add(associatedSessionViewModel);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Copies mode, colour and the promote flag from the current mapping so that replacing the
    /// recorder keeps these settings, then stamps the composite id, or Empty with no controller,
    /// onto the incoming model.
    /// </summary>
    private void AddRecorderMapping(RecorderMappingModel rMapping)
    {
      if (RecorderMapping != null)
      {
        rMapping.Mode = RecorderMapping.Mode;
        rMapping.RecorderColor = RecorderMapping.RecorderColor;
        rMapping.PromoteToPrimary = RecorderMapping.PromoteToPrimary;
      }
      rMapping.CompositeSessionIdentifier = (Guid)(CompositeSessionController?.InstanceIdentifier ?? CompositeSessionIdentifier.Empty);
      var recorderId = RecorderMapping?.Model.RecorderId ?? Guid.Empty;
      // Current recorder A with a dropped mapping for B gives true, so A can leave the workbook if
      // nothing else maps it. Dropping A again gives false and keeps it. With no current mapping,
      // TryRemoveRecorderBehaviour does nothing.
      bool removeRecorderInMapping = (recorderId != rMapping.RecorderId);
      TryRemoveRecorderBehaviour(removeRecorderInMapping);
      RecorderMapping = InitialiseRecorderBehaviour(rMapping);
    }

    /// <summary>
    /// Adds child rows only when the node already has children, the controller holds more than one
    /// session, or associates exist, so a single plain session shows no child row.
    /// </summary>
    private void AddUnderlyingSessions()
    {
      if (CompositeSessionController != null && (Children.Count > 0 || CompositeSessionController.SessionControllers.Count > 1 || HasAssociates))
      {
        for (var i = 0; i < CompositeSessionController.SessionControllers.Count; i++)
        {
          var loadedController = CompositeSessionController.SessionControllers[i];
          var summary = FindChildSessionSummary(loadedController.Key);
          if (summary == null)
          {
            var child = viewModelFactory.CreateSessionViewModel(loadedController);
            // While Children is empty, Identifier still returns the base identifier, and that
            // value is copied to this first child.
            if (!Children.Any())
            {
              // if we're just using a single session then use its ID
              // otherwise, CompositeSession has an ID of "Multiple Sessions"
              child.Identifier = Identifier;
            }
            child.PropertyChanged += HandleChildSessionViewModelPropertyChanged;
            Children.Add(child);
            // Expands the node once it holds more than one child.
            IsExpanded = Children.Count > 1;
          }
        }
      }
    }

    /// <summary>
    /// Leaves SessionSummary untouched when there is no controller or it has no sessions.
    /// </summary>
    private void AssignSessionSummary()
    {
      var underlyingSession = CompositeSessionController?.SessionControllers.FirstOrDefault();

      if (underlyingSession != null)
      {
        SessionSummary = underlyingSession.SessionSummary;
      }
    }

    /// <summary>
    /// Swaps between the two modes and leaves any other mode value unchanged, then refreshes the
    /// aggregate properties whose source depends on the mode.
    /// </summary>
    private void ExecuteChangeCompositeSessionTypeCommand()
    {
      switch (CompositeSessionMode)
      {
        case CompositeSessionMode.UseForAnalysis:
          CompositeSessionMode = CompositeSessionMode.Compute;
          break;
        case CompositeSessionMode.Compute:
          CompositeSessionMode = CompositeSessionMode.UseForAnalysis;
          break;
      }
      OnPropertyChanged(nameof(LapCount));
      OnPropertyChanged(nameof(FastestLap));
      OnPropertyChanged(nameof(EndTime));
      OnPropertyChanged(nameof(StartTime));
    }

    /// <summary>
    /// Matches by SessionKey and returns null when no child has that key.
    /// </summary>
    private SessionSummaryViewModelBase FindChildSessionSummary(SessionKey sessionKey)
    {
      return Children.Cast<SessionSummaryViewModelBase>().FirstOrDefault(s => s.SessionKey == sessionKey);
    }

    /// <summary>
    /// Only Identifier changes matter, since this node's identifier and hint are built from the
    /// children's identifiers.
    /// </summary>
    private void HandleChildSessionViewModelPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
    {
      if (propertyChangedEventArgs.PropertyName == "Identifier")
      {
        OnPropertyChanged(nameof(Identifier));
        OnPropertyChanged(nameof(IdentifierHint));
      }
    }

    /// <summary>
    /// Controller events are handled by queuing notifications on the dispatcher rather than raising
    /// them inline.
    /// </summary>
    private void HandleCompositeSessionControllerColorPropertyChanged(object sender, ColorChangedEventArgs e)
    {
      dispatcherSchedulerProvider.Dispatcher.Schedule(() =>
      {
        OnPropertyChanged(nameof(Color));
      });
    }

    private void HandleCompositeSessionControllerOnStateChanged(object sender, SessionStateChangedEventArgs sessionStateChangedEventArgs)
    {
      dispatcherSchedulerProvider.Dispatcher.Schedule(() =>
      {
        // A state change can affect any displayed value, so all bindings are refreshed.
        OnPropertyChanged(string.Empty);
      });
    }

    private void HandleCompositeSessionControllerPrimarySessionChanged(object sender, PrimaryCompositeSessionChangedEventArgs e)
    {
      dispatcherSchedulerProvider.Dispatcher.Schedule(() =>
      {
        OnPropertyChanged(nameof(IsPrimary));
      });
    }

    private void HandleCompositeSessionControllerSessionDetailChanged(object sender, SessionDetailChangedEventArgs e)
    {
      // Detail changes are copied into SessionSummary only when exactly one session is loaded,
      // since that summary then belongs to that session.
      if (CompositeSessionController?.SessionControllers.Count() == 1)
      {
        SessionSummary.AddOrUpdateProperty(e.Name, e.Value, true);
      }
    }

    private void HandleCompositeSessionControllerOnLapsRebuilt(object sender, EventArgs e)
    {
      // Live sessions are skipped; for others the controller's start, end and laps are pushed into
      // the summary and a refresh is requested. This handler is attached only while a controller
      // is set.
      if (CompositeSessionController.State == SessionState.Live || SessionSummary?.State == SessionState.Live)
      {
        return;
      }
      SessionSummary?.UpdateLiveSessionDetails(CompositeSessionController.StartTime, CompositeSessionController.EndTime, CompositeSessionController.Laps);
      SessionSummary?.InvokeRefresh();
    }

    private void HandleFileSessionConfigurationProcessingError(object sender, IdentifierEventArgsWithMessage<SessionKey> e)
    {
      // Events for other sessions are ignored by comparing the event key with this node's summary
      // key.
      if (SessionSummary != null && SessionSummary.Key == e.Identifier)
      {
        dispatcherSchedulerProvider.Dispatcher.Schedule(() =>
        {
          IsSsnLoading = false;
          signalBus.SendErrorMessage(e.Message);
        });
      }
    }

    private void HandleFileSessionConfigurationProcessingStep(object sender, IdentifierEventArgsWithMessage<SessionKey> e)
    {
      if (SessionSummary != null && SessionSummary.Key == e.Identifier)
      {
        // Each processing step marks loading and shows the step's message.
        dispatcherSchedulerProvider.Dispatcher.Schedule(() =>
        {
          IsSsnLoading = true;
          SsnLoadingProgressInfo = e.Message;
        });
      }
    }

    private void HandleFileSessionIndexed(object sender, FileSessionEventArgs e)
    {
      if (SessionSummary != null && SessionSummary.Key == e.SessionKey)
      {
        // Indexing completion ends the loading indicator; the last progress message stays as it
        // was.
        dispatcherSchedulerProvider.Dispatcher.Schedule(() =>
        {
          IsSsnLoading = false;
        });
      }
    }

    private void HandleToggleSessionEnabledExecuted()
    {
      // The primary composite session cannot be toggled, and nothing is sent without a controller.
      if (IsPrimary || compositeSessionController is null)
      {
        return;
      }
      // Only sends a request with the inverted flag; IsEnabled itself is not changed by this
      // method.
      signalBus.Send(new ToggleGlobalSessionEnabled(new ToggleGlobalSessionEnabledDetails
      {
        CompositeSessionContainerInstanceIdentifier = compositeSessionController.CompositeSessionContainerInstanceIdentifier,
        CompositeSessionKey = compositeSessionController.Key,
        IsEnabled = !isEnabled.GetValueOrDefault(),
      }));
    }

    private void InitialiseRecorderMappingForCompositeSession()
    {
      if (compositeSessionController != null)
      {
        // Finds the container mapping stamped with this controller's instance id and applies it
        // only if its recorder is still returned by recordersService.
        var mapping = compositeSessionContainerController.CompositeSessionContainerModel.RecorderMappings.FirstOrDefault(m => m.CompositeSessionIdentifier == (Guid)compositeSessionController.InstanceIdentifier);
        if (mapping != null && recordersService.GetRecorders().Any(r => r.InstanceIdentifier == mapping.RecorderId))
        {
          AddRecorderMapping(mapping);
        }
      }
    }

    /// <summary>
    /// Returns null when the model is null or its recorder cannot be found. Otherwise the model is
    /// added to the container's mappings only if no entry with the same InstanceIdentifier exists,
    /// which avoids duplicates when a stored mapping is restored.
    /// </summary>
    private RecorderMappingViewModel InitialiseRecorderBehaviour(RecorderMappingModel model)
    {
      RecorderMappingViewModel newMapping = null;
      if (model != null)
      {
        var recorderId = model.RecorderId;
        newMapping = recordersService.TryGetRecorder(recorderId, out IRecorder recorder)
          ? viewModelFactory.CreateRecorderBehaviourViewModel(recorder, model, compositeSessionContainerController.InstanceIdentifier, CompositeSessionController?.InstanceIdentifier ?? CompositeSessionIdentifier.Empty)
          : null;
        if (newMapping != null)
        {
          var existingModel = compositeSessionContainerController.CompositeSessionContainerModel.RecorderMappings.FirstOrDefault(m => m.InstanceIdentifier == model.InstanceIdentifier);
          if (existingModel == null)
          {
            newMapping.UpdateCompositeSession(CompositeSessionController?.InstanceIdentifier ?? CompositeSessionIdentifier.Empty);
            compositeSessionContainerController.CompositeSessionContainerModel.RecorderMappings.Add(model);
          }
        }
      }
      return newMapping;
    }

    /// <summary>
    /// The argument must be non-null; the child is removed, unhooked and disposed in that order.
    /// </summary>
    private void RemoveAndDisposeChild(SessionSummaryViewModelBase childSessionSummaryViewModel)
    {
      Children.Remove(childSessionSummaryViewModel);
      childSessionSummaryViewModel.PropertyChanged -= HandleChildSessionViewModelPropertyChanged;
      childSessionSummaryViewModel.Dispose();
    }

    /// <summary>
    /// Must stay symmetric with UnsubscribeFromCompositeSessionEvent so that swapping controllers
    /// leaves no stale handlers.
    /// </summary>
    private void SubscribeToCompositeSessionEvents()
    {
      if (CompositeSessionController != null)
      {
        CompositeSessionController.ColorPropertyChanged += HandleCompositeSessionControllerColorPropertyChanged;
        CompositeSessionController.StateChanged += HandleCompositeSessionControllerOnStateChanged;
        CompositeSessionController.SessionDetailChanged += HandleCompositeSessionControllerSessionDetailChanged;
        CompositeSessionController.LapsRebuilt += HandleCompositeSessionControllerOnLapsRebuilt;
      }
    }

    private void SubscribeToSessionServiceEvents()
    {
      fileSessionService.FileSessionIndexed += HandleFileSessionIndexed;
      fileSessionService.FileSessionConfigurationProcessingStep += HandleFileSessionConfigurationProcessingStep;
      fileSessionService.FileSessionConfigurationProcessingError += HandleFileSessionConfigurationProcessingError;
    }

    private void UnsubscribeFromCompositeSessionEvent()
    {
      if (CompositeSessionController != null)
      {
        CompositeSessionController.ColorPropertyChanged -= HandleCompositeSessionControllerColorPropertyChanged;
        CompositeSessionController.StateChanged -= HandleCompositeSessionControllerOnStateChanged;
        CompositeSessionController.SessionDetailChanged -= HandleCompositeSessionControllerSessionDetailChanged;
        CompositeSessionController.LapsRebuilt -= HandleCompositeSessionControllerOnLapsRebuilt;
      }
    }

    private void UnsubscribeFromSessionServiceEvents()
    {
      fileSessionService.FileSessionIndexed -= HandleFileSessionIndexed;
      fileSessionService.FileSessionConfigurationProcessingStep -= HandleFileSessionConfigurationProcessingStep;
      fileSessionService.FileSessionConfigurationProcessingError -= HandleFileSessionConfigurationProcessingError;
    }

    private void UpdateChildSessionCount()
    {
      CompositeSessionCount = Children.Count <= 1 ? null : Children.Count;
    }

    /// <summary>
    /// Removes children whose key matches none of the controller's sessions, then adds missing
    /// underlying and associated sessions and updates the count.
    /// </summary>
    private void UpdateChildSessions()
    {
      lock (updateChildSessionsLock)
      {
        var childrenToRemove = new List<SessionSummaryViewModelBase>();
        // Removals are collected first because removing from Children inside this loop would
        // invalidate the enumeration.
        foreach (SessionSummaryViewModelBase child in Children)
        {
          // With no controller, no child is removed.
          if (compositeSessionController != null && compositeSessionController.SessionControllers.All(underlyingSession => underlyingSession.Key != child?.SessionKey))
          {
            childrenToRemove.Add(child);
          }
        }
        foreach (var child in childrenToRemove)
        {
          RemoveAndDisposeChild(child);
        }
        AddUnderlyingSessions();
        // Started but not awaited: it runs inside the lock only up to its first await, and
        // children it adds afterwards arrive after this method has returned.
        AddAssociatedSessions();
        UpdateChildSessionCount();
      }
      // Raised after the lock is released, since these values are read from Children.
      OnPropertyChanged(nameof(HasChildren));
      OnPropertyChanged(nameof(Identifier));
      OnPropertyChanged(nameof(IdentifierHint));
    }
  }
}
