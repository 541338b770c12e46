using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.FilterProviders;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.EventDisplay.Controllers;
using ZenteRix.Plugins.EventDisplay.Input;
using ZenteRix.Plugins.EventDisplay.Interfaces;
using ZenteRix.Plugins.EventDisplay.Properties;

namespace ZenteRix.Plugins.EventDisplay.ViewModel
{
  /// <summary>
  /// View model for the event grid. Property setters store the value in the display's persisted
  /// properties and then enqueue a work item so the controller applies it on the work queue rather
  /// than on the setter's thread.
  /// </summary>
  public sealed class EventDisplayViewModel : WorkQueueUpdateableViewModelBase, IEventDisplayViewModel
  {
    private const int MaximumNumberOfParameters = 100;

    private readonly IContextMenuManager contextMenuManager;
    private readonly DataGridLengthConverter dataGridLengthConverter;
    private readonly IKeyHandlingService keyHandlingService;
    private readonly ISessionService sessionService;

    internal readonly EventDisplayController Controller;

    private List<IContextMenuItemViewModel> customMenuItemViewModels;
    
    private DataGridLength dataGridColumnDescriptionWidth;
    private DataGridLength dataGridColumnGroupWidth;
    private DataGridLength dataGridColumnIdWidth;
    private DataGridLength dataGridColumnStatusWidth;
    private DataGridLength dataGridColumnTimeStampWidth;

    private bool filterIsApplied;
    private bool filterIsSyncedToGlobal;
    private bool pannerIsLive;

    private IEventDataItemViewModel pauseAndNotifyDataPointChanged;
    private int selectedIndex;

    public EventDisplayViewModel(IComponentResolver componentResolver) : base(componentResolver)
    {
      this.dataGridLengthConverter = new DataGridLengthConverter();
      this.sessionService = componentResolver.Resolve<ISessionService>();

      this.contextMenuManager = componentResolver.Resolve<IContextMenuManager>();
      IKeyHandlingServiceFactory keyHandlingServiceFactory = componentResolver.Resolve<IKeyHandlingServiceFactory>();
      this.keyHandlingService = keyHandlingServiceFactory.Create(this.InstanceIdentifier);
      // Key presses are forwarded through the work queue rather than handled here.
      this.keyHandlingService.PreviewKeyHandler += this.HandlePreviewKeyHandler;

      // The number of parameter columns that can be added is capped at MaximumNumberOfParameters.
      this.SetMaximumNumberOfParameters(EventDisplayViewModel.MaximumNumberOfParameters);

      this.RegisterApplicationHotKeys();
      this.InitializeCommands();
      this.CreateCustomContextMenuItems();
      this.InitializeParameterColumns();

      // The controller is created last because it receives this view model, and the commands, menu
      // items and column collection must exist first.
      this.Controller = new EventDisplayController(this, this.Logger, this.ParameterSetProvider, componentResolver.Resolve<IWorkThrottlerFactory>(), componentResolver.Resolve<IEventFilterProvider>(), componentResolver.Resolve<IEventDataProvider>(), componentResolver.Resolve<IWindowLoader>());
    }

    /// <summary>
    /// The name of the xaml view for display properties
    /// </summary>
    public override string DisplayPropertiesViewName
    {
      get { return Resources.DisplayPropertiesViewName; }
    }

    /// <summary>
    /// The unique key identifying the Event Display view model
    /// </summary>
    public override string Key
    {
      get { return "EventDisplay"; }
    }

    /// <summary>
    /// Determines whether panner is live or not
    /// </summary>
    public bool PannerIsLive
    {
      get { return this.pannerIsLive; }
      // The live flag is not compared with its old value, so every panning state change enqueues
      // work and raises notification even when the value is unchanged.
      set
      {
        this.pannerIsLive = value;
        this.WorkQueue.Enqueue(EventDisplayController.SetPannerIsLiveWorkId, value);
        this.NotifyPropertyChanged(nameof(EventDisplayViewModel.PannerIsLive));
      }
    }

    /// <summary>
    /// Sets the value of auto data refresh rate
    /// </summary>
    public Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz AutoDataRefreshRateHz
    {
      get
      {
        // The refresh rate is forwarded to the controller only when SetPropertyValue reports a
        // change.
        return this.GetPropertyValue(Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz.OneHertz);
      }
      set
      {
        if (this.SetPropertyValue(this.AutoDataRefreshRateHz, value))
        {
          this.WorkQueue.Enqueue(EventDisplayController.UpdateFrequencyHertzWorkId, value);
        }
      }
    }

    /// <summary>
    /// Indicates/determines whether or not to enable colour for event group names with a priority rating of High
    /// </summary>
    public bool EnablePriorityBasedColouringHigh
    {
      get
      {
        return this.GetPropertyValue(false);
      }
      set
      {
        if (this.EnablePriorityBasedColouringHigh == value)
        {
          return;
        }

        this.SetPropertyValue(value);
        this.WorkQueue.Enqueue(EventDisplayController.SetEnablePriorityBasedColouringHighWorkId, value);
      }
    }

    /// <summary>
    /// Indicates/determines whether or not to enable colour for event group names with a priority rating of Low
    /// </summary>
    public bool EnablePriorityBasedColouringLow
    {
      get
      {
        return this.GetPropertyValue(false);
      }
      set
      {
        if (this.EnablePriorityBasedColouringLow == value)
        {
          return;
        }

        this.SetPropertyValue(value);
        this.WorkQueue.Enqueue(EventDisplayController.SetEnablePriorityBasedColouringLowWorkId, value);
      }
    }

    /// <summary>
    /// Indicates/determines whether or not to enable colour for event group names with a priority rating of Medium
    /// </summary>
    public bool EnablePriorityBasedColouringMedium
    {
      get
      {
        return this.GetPropertyValue(false);
      }
      set
      {
        if (this.EnablePriorityBasedColouringMedium == value)
        {
          return;
        }

        this.SetPropertyValue(value);
        this.WorkQueue.Enqueue(EventDisplayController.SetEnablePriorityBasedColouringMediumWorkId, value);
      }
    }

    public ICollectionView EventDataCollectionView { get; set; }

    /// <summary>
    /// Determines/sets the font family for table in Event Display
    /// </summary>
    public string EventTextFontFamily
    {
      get
      {
        return this.GetPropertyValue("Segoe UI");
      }
      set
      {
        if (this.EventTextFontFamily == value)
        {
          return;
        }

        this.SetPropertyValue(value);
        this.WorkQueue.Enqueue(EventDisplayController.SetEventTextFontFamilyWorkId, value);
      }
    }

    /// <summary>
    /// Determines/sets the font size for table in Event Display
    /// </summary>
    public int EventTextFontSize
    {
      get
      {
        return this.GetPropertyValue(12);
      }
      set
      {
        // Negative sizes are rejected silently and the old size is kept. Zero is accepted.
        if (this.EventTextFontSize == value || value < 0)
        {
          return;
        }

        this.SetPropertyValue(value);
        this.WorkQueue.Enqueue(EventDisplayController.SetEventTextFontSizeWorkId, value);
      }
    }

    /// <summary>
    /// Used to determine if the filter sync command has been applied or not to control whether it is visible or not
    /// </summary>
    public bool FilterIsApplied
    {
      get
      {
        return filterIsApplied;
      }
      set
      {
        if (this.SetProperty(ref this.filterIsApplied, value))
        {
          this.NotifyPropertyChanged(nameof(EventDisplayViewModel.FilterIsApplied));
        }
      }
    }

    /// <summary>
    /// Used to determine whether the filter is synced to global filter or not
    /// </summary>
    public bool FilterIsSyncedToGlobal
    {
      get
      {
        return filterIsSyncedToGlobal;
      }
      set
      {
        if (this.SetProperty(ref this.filterIsSyncedToGlobal, value))
        {
          this.NotifyPropertyChanged(nameof(EventDisplayViewModel.FilterIsSyncedToGlobal));
        }
      }
    }

    /// <summary>
    /// Determines/sets the grid lines colour in Event Display
    /// </summary>
    public string GridColour
    {
      get
      {
        return this.GetPropertyValue("#FF3F3F46");
      }
      set
      {
        if (this.GridColour == value)
        {
          return;
        }

        this.SetPropertyValue(value);
      }
    }

    /// <summary>
    /// Determines/Sets whether the event id of an event should be matched against the search text
    /// </summary>
    public bool IncludeEventIdInSearchString
    {
      get
      {
        return this.GetPropertyValue(true);
      }
      set
      {
        if (this.IncludeEventIdInSearchString == value)
        {
          return;
        }

        this.SetPropertyValue(value);
        this.WorkQueue.Enqueue(EventDisplayController.SetIncludeEventIdInSearchStringWorkId, value);
      }
    }

    /// <summary>
    /// Determines/Sets whether the event group of an event should be matched against the search text
    /// </summary>
    public bool IncludeGroupNameInSearchString
    {
      get
      {
        return this.GetPropertyValue(true);
      }
      set
      {
        if (this.IncludeGroupNameInSearchString == value)
        {
          return;
        }

        this.SetPropertyValue(value);
        this.WorkQueue.Enqueue(EventDisplayController.SetIncludeGroupNameInSearchStringWorkId, value);
      }
    }

    /// <summary>
    /// Command used to mask the event groups of the selected events
    /// </summary>
    public ICommand ContextMenuMaskEventGroupCommand { get; private set; }

    /// <summary>
    /// Command used to mask the event ids of the selected events
    /// </summary>
    public ICommand ContextMenuMaskEventIdCommand { get; private set; }

    /// <summary>
    /// Command used to perform actions to select the Custom Filters tab
    /// </summary>
    public ICommand ContextMenuShowEventFiltersCommand { get; private set; }

    /// <summary>
    /// Command used to unmask the event groups of the selected events
    /// </summary>
    public ICommand ContextMenuUnmaskEventGroupCommand { get; private set; }

    /// <summary>
    /// Command used to unmask the event ids of the selected events
    /// </summary>
    public ICommand ContextMenuUnmaskEventIdCommand { get; private set; }

    /// <summary>
    /// Width of column for event description
    /// </summary>
    public DataGridLength DataGridColumnDescriptionWidth
    {
      get
      {
        // A width of -1 is the sentinel set in InitializeParameterColumns meaning the width has
        // not been set in this session. Until it is, the persisted string is parsed, defaulting to
        // "200" pixels. After the first set, the field value is returned and the persisted string
        // is only written.
        if (this.dataGridColumnDescriptionWidth == (DataGridLength) (-1))
        {
          return (DataGridLength) this.dataGridLengthConverter.ConvertFromString(this.GetPropertyValue("200", nameof(EventDisplayViewModel.DataGridColumnDescriptionWidth)));
        }
        else
        {
          return this.dataGridColumnDescriptionWidth;
        }
      }
      set
      {
        // The width is persisted as the converter's string form, so a star or auto width
        // round-trips through the workbook as text and is parsed back by the getter.
        if (this.SetProperty(ref this.dataGridColumnDescriptionWidth, value))
        {
          this.SetPropertyValue(this.dataGridLengthConverter.ConvertToString(value), nameof(EventDisplayViewModel.DataGridColumnDescriptionWidth));
        }
      }
    }

    /// <summary>
    /// Width of column to group names
    /// </summary>
    public DataGridLength DataGridColumnGroupWidth
    {
      get
      {
        if (this.dataGridColumnGroupWidth == (DataGridLength) (-1))
        {
          return (DataGridLength) this.dataGridLengthConverter.ConvertFromString(this.GetPropertyValue("65", nameof(EventDisplayViewModel.DataGridColumnGroupWidth)));
        }
        else
        {
          return this.dataGridColumnGroupWidth;
        }
      }
      set
      {
        if (this.SetProperty(ref this.dataGridColumnGroupWidth, value))
        {
          this.SetPropertyValue(this.dataGridLengthConverter.ConvertToString(value), nameof(EventDisplayViewModel.DataGridColumnGroupWidth));
        }
      }
    }

    /// <summary>
    /// Width of column to event ids
    /// </summary>
    public DataGridLength DataGridColumnIdWidth
    {
      get
      {
        if (this.dataGridColumnIdWidth == (DataGridLength) (-1))
        {
          return (DataGridLength) this.dataGridLengthConverter.ConvertFromString(this.GetPropertyValue("65", nameof(EventDisplayViewModel.DataGridColumnIdWidth)));
        }
        else
        {
          return this.dataGridColumnIdWidth;
        }
      }
      set
      {
        if (this.SetProperty(ref this.dataGridColumnIdWidth, value))
        {
          this.SetPropertyValue(this.dataGridLengthConverter.ConvertToString(value), nameof(EventDisplayViewModel.DataGridColumnIdWidth));
        }
      }
    }

    /// <summary>
    /// Width of column for priority icons
    /// </summary>
    public DataGridLength DataGridColumnStatusWidth
    {
      get
      {
        if (this.dataGridColumnStatusWidth == (DataGridLength) (-1))
        {
          return (DataGridLength) this.dataGridLengthConverter.ConvertFromString(this.GetPropertyValue("200", nameof(EventDisplayViewModel.DataGridColumnStatusWidth)));
        }
        else
        {
          return this.dataGridColumnStatusWidth;
        }
      }
      set
      {
        if (this.SetProperty(ref this.dataGridColumnStatusWidth, value))
        {
          this.SetPropertyValue(this.dataGridLengthConverter.ConvertToString(value), nameof(EventDisplayViewModel.DataGridColumnStatusWidth));
        }
      }
    }

    /// <summary>
    /// Width of column to time stamps
    /// </summary>
    public DataGridLength DataGridColumnTimeStampWidth
    {
      get
      {
        if (this.dataGridColumnTimeStampWidth == (DataGridLength) (-1))
        {
          return (DataGridLength) this.dataGridLengthConverter.ConvertFromString(this.GetPropertyValue("65", nameof(EventDisplayViewModel.DataGridColumnTimeStampWidth)));
        }
        else
        {
          return this.dataGridColumnTimeStampWidth;
        }
      }
      set
      {
        if (this.SetProperty(ref this.dataGridColumnTimeStampWidth, value))
        {
          this.SetPropertyValue(this.dataGridLengthConverter.ConvertToString(value), nameof(EventDisplayViewModel.DataGridColumnTimeStampWidth));
        }
      }
    }

    /// <summary>
    /// Command executed when the data grid has loaded
    /// </summary>
    public ICommand DataGridLoadedCommand { get; private set; }

    /// <summary>
    /// Command used to clear the search string. Hooked up to search textbox's Clear command.
    /// </summary>
    public ICommand ClearSearchCommand { get; private set; }

    /// <summary>
    /// The LastSelectedIndex in the Event Display view
    /// </summary>
    public int SelectedIndex
    {
      get
      {
        return this.selectedIndex;
      }
      // Every assignment is enqueued and raises notification, even when the same index is assigned
      // again.
      set
      {
        this.selectedIndex = value;
        this.WorkQueue.Enqueue(EventDisplayController.SetSelectedIndexWorkId, value);
        this.NotifyPropertyChanged(nameof(EventDisplayViewModel.SelectedIndex));
      }
    }

    /// <summary>
    /// Flag indicating whether to highlight closest event to the timebase when panning
    /// </summary>
    public bool SelectEventWhenPanning
    {
      get
      {
        return this.GetPropertyValue(true);
      }
      // There is no equality check here, so assigning the current value still persists it and
      // enqueues work.
      set
      {
        this.SetPropertyValue(value);
        this.WorkQueue.Enqueue(EventDisplayController.SetSelectEventWhenPanningWorkId, value);
      }
    }

    /// <summary>
    /// Toggles whether to show column headers or not
    /// </summary>
    public bool ShowColumnHeader
    {
      get
      {
        return this.GetPropertyValue(true);
      }
      set
      {
        if (this.ShowColumnHeader == value)
        {
          return;
        }

        this.SetPropertyValue(value);
      }
    }

    /// <summary>
    /// Toggles whether to show group names column
    /// </summary>
    public bool ShowEventGroupNameColumn
    {
      get
      {
        return this.GetPropertyValue(true);
      }
      set
      {
        if (this.ShowEventGroupNameColumn == value)
        {
          return;
        }

        this.SetPropertyValue(value);
        this.NotifyPropertyChanged(nameof(EventDisplayViewModel.ShowEventGroupNameColumn));
      }
    }

    /// <summary>
    /// Toggles whether to show ID column
    /// </summary>
    public bool ShowEventIdColumn
    {
      get
      {
        return this.GetPropertyValue(true);
      }
      set
      {
        if (this.ShowEventIdColumn == value)
        {
          return;
        }

        this.SetPropertyValue(value);
        this.NotifyPropertyChanged(nameof(EventDisplayViewModel.ShowEventIdColumn));
      }
    }

    /// <summary>
    /// Toggles whether to show priority column
    /// </summary>
    public bool ShowEventPriorityIconColumn
    {
      get
      {
        return this.GetPropertyValue(true);
      }
      set
      {
        if (this.ShowEventPriorityIconColumn == value)
        {
          return;
        }

        this.SetPropertyValue(value);
        this.NotifyPropertyChanged(nameof(EventDisplayViewModel.ShowEventPriorityIconColumn));
      }
    }

    /// <summary>
    /// Toggles whether to show grid lines or not
    /// </summary>
    public bool ShowGrid
    {
      get
      {
        return this.GetPropertyValue(false);
      }
      set
      {
        if (this.ShowGrid == value)
        {
          return;
        }

        this.SetPropertyValue(value);
      }
    }

    /// <summary>
    /// Flag determining whether the search text is persisted within the current workbook
    /// </summary>
    public bool PersistSearchTextInWorkbook
    {
      get
      {
        return this.GetPropertyValue(false);
      }
      set
      {
        if (this.PersistSearchTextInWorkbook == value)
        {
          return;
        }

        this.SetPropertyValue(value);
        // Toggling persistence raises a model property change rather than a view notification, so
        // the workbook save picks up whether the search text is kept.
        this.NotifyModelPropertyChanged(nameof(EventDisplayViewModel.PersistSearchTextInWorkbook));
      }
    }

    /// <summary>
    /// The string matched against in the Event Display to filter for
    /// </summary>
    public string SearchText
    {
      get
      {
        return this.GetPropertyValue(string.Empty);
      }
      set
      {
        if (this.SearchText == value)
        {
          return;
        }

        this.SetPropertyValue(value);
        this.WorkQueue.Enqueue(EventDisplayController.SetSearchTextWorkId, value);
      }
    }

    /// <summary>
    /// Gets/Sets the currently selected tab index
    /// </summary>
    public int TabControlSelectedIndex
    {
      get
      {
        return this.GetPropertyValue(0);
      }
      set
      {
        if (this.TabControlSelectedIndex == value)
        {
          return;
        }

        this.SetPropertyValue(value);
        this.WorkQueue.Enqueue(EventDisplayController.SetTabControlSelectedIndexWorkId, value);
      }
    }

    /// <summary>
    /// The event whose timestamp the timebase is set to
    /// </summary>
    public IEventDataItemViewModel PauseAndNotifyDataPointChanged
    {
      get
      {
        return this.pauseAndNotifyDataPointChanged;
      }
      set
      {
        // A null from the binding, such as when the selection is cleared, is ignored, and the last
        // event is kept. A non-null event enqueues a move of the timebase to its timestamp.
        if (value == null)
        {
          return;
        }

        this.pauseAndNotifyDataPointChanged = value;
        this.WorkQueue.Enqueue(EventDisplayController.SetTimebaseFromTimestampWorkId, CompositeSessionContainerController, value);
      }
    }

    /// <summary>
    /// View Model list of parameter columns
    /// </summary>
    public ObservableDictionary<System.Guid, ParameterColumnViewModel> ParameterColumns { get; private set; }

    /// <summary>
    /// Context menu items for Event Display
    /// </summary>
    public IEnumerable<IContextMenuItemViewModel> ContextMenuItems
    {
      get
      {
        return GetContextMenuItemsForDisplay();
      }
    }

    /// <summary>
    /// Adds a parameter column for the given parameter set controller if it is not already present
    /// </summary>
    public void AddColumn(IParameterSetController parameterSetController)
    {
      if (parameterSetController == null)
      {
        return;
      }

      // Columns are keyed by the controller's InstanceIdentifier, so adding the same controller
      // twice is ignored.
      if (this.ParameterColumns.ContainsKey(parameterSetController.InstanceIdentifier))
      {
        return;
      }

      int columnIndex = this.ParameterColumns.Count();
      // The persisted width is keyed by the column's position, not its identifier. With three
      // existing columns a new one reads the key for index 3 and falls back to "Auto". A column
      // taking a slot freed by a removal therefore inherits any width still stored under that
      // index.
      var column = new ParameterColumnViewModel(parameterSetController, (DataGridLength)this.dataGridLengthConverter.ConvertFromString(this.GetPropertyValue("Auto", Constants.ParameterColumnWidthProperty(columnIndex))));
      this.ParameterColumns.Add(column.Identifier, column);
      // The new column goes last. Its display index equals the count minus one, for example 3 when
      // it is the fourth column.
      this.ParameterColumns[column.Identifier].DisplayIndex = this.ParameterColumns.Count() - 1;
      column.WidthChanged += this.ParameterColumnItemWidthChanged;
      this.WorkQueue.Enqueue(EventDisplayController.AddEventParameterDataWorkId, column);
    }

    /// <summary>
    /// Clears the data of all parameter columns
    /// </summary>
    public void ClearColumnData()
    {
      this.WorkQueue.Enqueue(EventDisplayController.ClearColumnDataWorkId);
    }

    /// <summary>
    /// Removes the given parameter column and its persisted width
    /// </summary>
    public void RemoveColumn(ParameterColumnViewModel parameterColumnInfo)
    {
      // The column is looked up by identifier, and Value is read without a null check. A column
      // that is not in the dictionary therefore fails on the next line.
      ParameterColumnViewModel column = this.ParameterColumns.FirstOrDefault(item => item.Value.Identifier == parameterColumnInfo.Identifier).Value;
      // The persisted width is removed under the column's current display index, so this must run
      // before the column leaves the dictionary. Widths stored for higher indexes are not shifted
      // down.
      this.RemovePropertyValue(Constants.ParameterColumnWidthProperty(column.DisplayIndex));
      column.WidthChanged -= this.ParameterColumnItemWidthChanged;
      this.ParameterColumns.Remove(parameterColumnInfo.Identifier);
    }

    /// <summary>
    /// Removes the data of the given parameter column
    /// </summary>
    public void RemoveColumnData(ParameterColumnViewModel parameterColumnInfo)
    {
      if (parameterColumnInfo == null)
      {
        return;
      }

      this.WorkQueue.Enqueue(EventDisplayController.RemoveColumnDataId, parameterColumnInfo);
    }

    /// <summary>
    /// Updates the parameter column of the given parameter set controller
    /// </summary>
    public bool UpdateColumn(IParameterSetController parameterSetController)
    {
      ParameterColumnViewModel column;
      if (this.ParameterColumns.TryGetValue(parameterSetController.InstanceIdentifier, out column))
      {
        column.Update(parameterSetController.Primary);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Sets the display indexes of the parameter columns in the order of the given parameter set controllers
    /// </summary>
    public void UpdateColumnIndexes(IEnumerable<IParameterSetController> parameterSetControllers)
    {
      if (parameterSetControllers == null)
      {
        return;
      }

      // Only controllers that already have a column take an index, so the indexes stay contiguous
      // from 0 even when some controllers have no column.
      int displayIndex = 0;
      foreach (IParameterSetController parameterSetController in parameterSetControllers)
      {
        ParameterColumnViewModel column;
        if (this.ParameterColumns.TryGetValue(parameterSetController.InstanceIdentifier, out column))
        {
          column.DisplayIndex = displayIndex;
          displayIndex++;
        }
      }
    }

    /// <summary>
    /// Sets the work queue to be used by EventDisplayViewModel's work processors
    /// </summary>
    /// <param name="workQueue"></param>
    internal void SetWorkQueue(IWorkQueue workQueue)
    {
      this.WorkQueue = workQueue;

      this.Controller.CreateProcessors(this.WorkQueue);
    }

    /// <summary>
    /// Sets all of the properties in the EventDisplayViewModel work queue using the
    /// the EventDisplayViewModel properties read from disk.
    ///
    /// This only needs to happen on initial load from disk.
    /// </summary>
    internal void SyncPropertiesWithController()
    {
      this.WorkQueue.Enqueue(EventDisplayController.UpdateFrequencyHertzWorkId, this.AutoDataRefreshRateHz);
      this.WorkQueue.Enqueue(EventDisplayController.UpdateFilterAndScheduleEventDataUpdateWorkId);
      this.WorkQueue.Enqueue(EventDisplayController.SetEnablePriorityBasedColouringHighWorkId, this.EnablePriorityBasedColouringHigh);
      this.WorkQueue.Enqueue(EventDisplayController.SetEnablePriorityBasedColouringLowWorkId, this.EnablePriorityBasedColouringLow);
      this.WorkQueue.Enqueue(EventDisplayController.SetEnablePriorityBasedColouringMediumWorkId, this.EnablePriorityBasedColouringMedium);
      this.WorkQueue.Enqueue(EventDisplayController.SetEventTextFontFamilyWorkId, this.EventTextFontFamily);
      this.WorkQueue.Enqueue(EventDisplayController.SetEventTextFontSizeWorkId, this.EventTextFontSize);
      this.WorkQueue.Enqueue(EventDisplayController.SetIncludeEventIdInSearchStringWorkId, this.IncludeEventIdInSearchString);
      this.WorkQueue.Enqueue(EventDisplayController.SetIncludeGroupNameInSearchStringWorkId, this.IncludeGroupNameInSearchString);
      this.WorkQueue.Enqueue(EventDisplayController.SetPannerIsLiveWorkId, this.PannerIsLive);
      this.WorkQueue.Enqueue(EventDisplayController.SetSearchTextWorkId, this.SearchText);
      this.WorkQueue.Enqueue(EventDisplayController.SetSelectedIndexWorkId, this.SelectedIndex);
      this.WorkQueue.Enqueue(EventDisplayController.SetSelectEventWhenPanningWorkId, this.SelectEventWhenPanning);
      this.WorkQueue.Enqueue(EventDisplayController.SetTabControlSelectedIndexWorkId, this.TabControlSelectedIndex);
    }

    /// <summary>
    /// Update the ViewModel with the event data and update the display as requested
    /// </summary>
    internal void UpdateEventDataAndDisplay(bool refresh)
    {
      this.WorkQueue.Enqueue(EventDisplayController.UpdateEventDataAndDisplayWorkId, refresh);
    }

    protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
    {
      // Visibility of the custom items must be set before they are copied into the menu, otherwise
      // the menu shows the state left by the previous opening.
      this.ExecuteContextMenuOpening();

      var menu = new List<IContextMenuItemViewModel>();
      menu.AddRange(this.customMenuItemViewModels);
      menu.Add(this.contextMenuManager.CreateMenuSeparator());
      menu.Add(this.contextMenuManager.CreateMenuItem(Resources.ContextMenuEventFilters, false, this.ContextMenuShowEventFiltersCommand));
      menu.Add(this.contextMenuManager.CreateMenuSeparator());
      menu.AddRange(this.GetContextMenuKeyboardShortcutsItemsForDisplay(false));
      menu.AddRange(base.GetContextMenuItemsForDisplay());
      menu.Add(this.contextMenuManager.CreateMenuItem(Resources.EventDataGridCopyCommandName, Resources.EventDataGridCopyCommandShortcut, false, ApplicationCommands.Copy));
      return menu;
    }

    protected override void NotifyShouldRetrieveDataChanged()
    {
      base.NotifyShouldRetrieveDataChanged();

      // Session and controller events are wired only while the display should retrieve data, and
      // unwired when it should not, so a hidden display does no event work.
      if (this.ShouldRetrieveData)
      {
        this.SubscribeToEvents();
      }
      else
      {
        this.UnsubscribeFromEvents();
      }

      // The work queue may not be set yet when this first fires, so the enqueue is skipped in that
      // case. Subscriptions above still follow ShouldRetrieveData.
      this.WorkQueue?.Enqueue(EventDisplayController.NotifyShouldRetrieveDataChangedWorkId, this.ShouldRetrieveData);
    }

    protected override void OnCompositeSessionContainerChanged()
    {
      base.OnCompositeSessionContainerChanged();
      this.WorkQueue.Enqueue(EventDisplayController.CompositeSessionContainerChangedWorkId, CompositeSessionContainerController);
    }

    protected override void OnDataPointChanged(ICompositeSessionController session)
    {
      base.OnDataPointChanged(session);
      this.WorkQueue.Enqueue(EventDisplayController.SelectEventClosestToCurrentTimeWorkId);
    }

    /// <summary>
    /// Queued work is cancelled before unsubscribing and disposing the controller, so no processor
    /// runs against a disposed controller.
    /// </summary>
    override protected void OnDisposeManagedResources()
    {
      this.CancelWorkQueues(true);
      this.UnsubscribeFromEvents();
      this.keyHandlingService.Dispose();
      this.Controller.Dispose();
      base.OnDisposeManagedResources();
    }

    protected override void OnInitialised()
    {
      base.OnInitialised();

      // Properties are synced only after subscribing. Filters are initialised last, once the
      // controller has received every setting.
      if (this.ShouldRetrieveData)
      {
        this.SubscribeToEvents();
      }

      this.SyncPropertiesWithController();
      this.Controller.InitialiseFilters();
    }

    protected override void OnPanningStateChanged(PanningState state)
    {
      this.PannerIsLive = state == PanningState.Live;
    }

    protected override void OnParameterSetControllerUnderlyingDataSourceChanged(IParameterSetController parameterSetController)
    {
      base.OnParameterSetControllerUnderlyingDataSourceChanged(parameterSetController);
      this.WorkQueue.Enqueue(EventDisplayController.UpdateEventParameterDataWorkId, parameterSetController);
    }

    protected override void OnPrimarySessionChanged()
    {
      base.OnPrimarySessionChanged();

      this.WorkQueue.Enqueue(EventDisplayController.PrimarySessionChangedWorkId);
    }

    /// <summary>
    /// Processors are created here and again in SetWorkQueue, so a replaced queue gets its own
    /// processors registered by the controller.
    /// </summary>
    protected override void OnRegisterProcessors()
    {
      this.Controller.CreateProcessors(this.WorkQueue);
    }

    private void InitializeParameterColumns()
    {
      this.ParameterColumns = new ObservableDictionary<System.Guid, ParameterColumnViewModel>();
      this.dataGridColumnDescriptionWidth = new DataGridLength(-1);
      this.dataGridColumnTimeStampWidth = new DataGridLength(-1);
      this.dataGridColumnGroupWidth = new DataGridLength(-1);
      this.dataGridColumnIdWidth = new DataGridLength(-1);
      this.dataGridColumnStatusWidth = new DataGridLength(-1);
    }

    private void InitializeCommands()
    {
      this.ContextMenuUnmaskEventGroupCommand = new DelegateCommand(this.ExecuteUnmaskEventGroups, this.CanExecuteContextMenuCommand);
      this.ContextMenuMaskEventGroupCommand = new DelegateCommand(this.ExecuteMaskEventGroups, this.CanExecuteContextMenuCommand);
      this.ContextMenuUnmaskEventIdCommand = new DelegateCommand(this.ExecuteUnmaskEventIds, this.CanExecuteContextMenuCommand);
      this.ContextMenuMaskEventIdCommand = new DelegateCommand(this.ExecuteMaskEventIds, this.CanExecuteContextMenuCommand);
      this.DataGridLoadedCommand = new DelegateCommand<object>(this.ExecuteOnDataGridLoaded);
      this.ClearSearchCommand = new DelegateCommand(this.ExecuteClearSearch);
      this.ContextMenuShowEventFiltersCommand = new DelegateCommand(this.ExecuteShowEventFiltersCommand);
    }

    /// <summary>
    /// The mask and unmask commands are enabled only when the controller reports selected rows in
    /// the grid.
    /// </summary>
    private bool CanExecuteContextMenuCommand()
    {
      return this.Controller.DataGridSelectedItems();
    }

    private void ExecuteClearSearch()
    {
      this.SearchText = string.Empty;
    }

    private void ExecuteMaskEventGroups()
    {
      this.Controller.MaskEventGroups();
    }

    private void ExecuteMaskEventIds()
    {
      this.Controller.MaskEventIds();
    }

    private void ExecuteOnDataGridLoaded(object obj)
    {
      this.WorkQueue.Enqueue(EventDisplayController.OnDataGridLoadedWorkId, obj);
    }

    private void ExecuteShowEventFiltersCommand()
    {
      this.Controller.ShowEventFiltersCommand();
    }

    private void ExecuteUnmaskEventGroups()
    {
      this.Controller.UnmaskEventGroups();
    }

    private void ExecuteUnmaskEventIds()
    {
      this.Controller.UnmaskEventIds();
    }

    private void ParameterColumnItemWidthChanged(object sender, ParameterColumnWidthChangedEventArgs e)
    {
      // Width changes are saved under the column's current display index, so reordering columns
      // through UpdateColumnIndexes moves where later widths are saved.
      this.SetPropertyValue(this.dataGridLengthConverter.ConvertToString(e.Column.Width), Constants.ParameterColumnWidthProperty(e.Column.DisplayIndex));
    }

    private void CreateCustomContextMenuItems()
    {
      this.customMenuItemViewModels = new List<IContextMenuItemViewModel>
            {
                this.contextMenuManager.CreateMenuItem(
                    "Unmask Selected Event Id(s)",
                    null,
                    commandHandler: this.ContextMenuUnmaskEventIdCommand),
                this.contextMenuManager.CreateMenuItem(
                    "Unmask Selected Event Group(s)",
                    null,
                    commandHandler: this.ContextMenuUnmaskEventGroupCommand),
                this.contextMenuManager.CreateMenuItem(
                    "Mask Selected Event Id(s)",
                    null,
                    commandHandler: this.ContextMenuMaskEventIdCommand),
                this.contextMenuManager.CreateMenuItem(
                    "Mask Selected Event Group(s)",
                    null,
                    commandHandler: this.ContextMenuMaskEventGroupCommand)
            };
    }

    private void ExecuteContextMenuOpening()
    {
      //Containing elements (e.g. Viewer, tables) should still have context menu available to them for right click events.
      //The below check only checks for the count of the current grid collection view not the actual grid containing the selection
      //that's being changed.

      // In these cases hide this display's context menu
      if (this.Controller.EventDataCollectionCount() == 0)
      {
        this.customMenuItemViewModels.ForEach(item => item.IsVisible = Visibility.Collapsed);
        return;
      }

      // Tab index 4 shows only the Unmask items and every other tab shows only the Mask items.
      // Items are matched by their display name containing "unmask" in any case, so renaming the
      // menu text in CreateCustomContextMenuItems changes which tab shows it.
      if (this.TabControlSelectedIndex == 4)
      {
        foreach (IContextMenuItemViewModel cm in this.customMenuItemViewModels)
        {
          cm.IsVisible = cm.Name.ToLower().Contains("unmask") ? 
            Visibility.Visible : 
            Visibility.Collapsed;
        }
      }
      else
      {
        foreach (IContextMenuItemViewModel cm in this.customMenuItemViewModels)
        {
          cm.IsVisible = cm.Name.ToLower().Contains("unmask") ? 
            Visibility.Collapsed : 
            Visibility.Visible;
        }
      }
    }

    private void HandlePreviewKeyHandler(object sender, KeyInputInfo e)
    {
      this.WorkQueue.Enqueue(EventDisplayController.PreviewKeyHandlerWorkId, e);
    }

    private void HandleSessionServiceCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
    {
      this.WorkQueue.Enqueue(EventDisplayController.SessionServiceCompositeSessionUnloadedWorkId);
    }

    private void LaunchDisplayProperties(object sender, KeyInputInfo keyInputInfo)
    {
      // The hot key service is shared, so only the display whose instance identifier matches the
      // key input opens its properties.
      if (keyInputInfo.ViewModelId == this.InstanceIdentifier)
      {
        this.DisplayPropertiesController.ShowDisplayProperties(this.DisplayPropertiesViewName, PropertyLevel.Workbook);
      }
    }

    private void RegisterApplicationHotKeys()
    {
      this.keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowDisplayProperties, this.LaunchDisplayProperties, false);
    }

    private void SubscribeToEvents()
    {
      this.sessionService.CompositeSessionUnloaded += this.HandleSessionServiceCompositeSessionUnloaded;

      this.Controller.SubscribeToEvents();
    }

    private void UnsubscribeFromEvents()
    {
      this.sessionService.CompositeSessionUnloaded -= this.HandleSessionServiceCompositeSessionUnloaded;

      this.Controller.UnsubscribeFromEvents();
    }
  }
}
