/*
 * Lets the user edit the bit options of one parameter configuration and pushes each edit to all
 * available parameter controllers. Each BitConfig entry gets a BitOptionViewModel whose
 * PropertyChanged is routed to ParameterBitOptionsChanged. That handler copies the item's model
 * back into Model.BitConfig by bit number and calls UpdateBitOptions. Bulk actions and
 * RefreshBitOptions clear updateBitOptionProperty while they touch many items, so the push happens
 * once at the end. Turning UseBitConfig on disables the bulk commands and copies file-based bit
 * options to every named available controller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.BitDisplay.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.EventArguments;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Page;
using ZenteRix.Plugins.BitDisplay.Models;

namespace ZenteRix.Plugins.BitDisplay.ViewModels
{
  internal sealed class BitOptionsViewModel : DisposableWrapperViewModel<ParameterConfiguration>
  {
    private readonly IBitConfigurationService bitConfigurationService;
    /// <summary>
    /// Prepended to AllPages so a bit can point at no page, using an empty title and Guid.Empty.
    /// </summary>
    private readonly IEnumerable<Page> emptyPageCollection = new[]
    {
      new Page { Title = string.Empty, Guid = Guid.Empty }
    };
    private readonly IPageService pageService;

    /// <summary>
    /// While false, item edits still update Model.BitConfig but are not pushed to the parameter
    /// controllers.
    /// </summary>
    private bool updateBitOptionProperty;
    private bool useBitConfig;

    public BitOptionsViewModel(
      IBitConfigurationService bitConfigurationService,
      IPageService pageService,
      IDisplayViewModel display,
      IParameterSetController parameterSetController,
      ParameterConfiguration parameterConfiguration
    ) : base(parameterConfiguration)
    {
      updateBitOptionProperty = true;
      this.bitConfigurationService = bitConfigurationService;
      this.pageService = pageService;
      Display = display;
      ParameterSetSetController = parameterSetController;
      ParameterBitOptions = new ObservableCollection<BitOptionViewModel>(
        Model.BitConfig
          .Select(CreateItemViewModel)
      );

      // The bulk commands are disabled while bit options come from the configuration file.
      SelectAllCommand = new DelegateCommand(() => SetActiveState(true), () => !UseBitConfig);
      ClearAllCommand = new DelegateCommand(() => SetActiveState(false), () => !UseBitConfig);
      ResetAllCommand = new DelegateCommand(ResetAll, () => !UseBitConfig);
      SetAllToDefaultCommand = new DelegateCommand(SetAllToDefault, CanSetAllToDefault);

      Display.PropertyChanged += HandleDisplayPropertyChanged;

      this.pageService.PageUpdated += HandlePageUpdated;

      // Runs last because the setter may call RefreshBits, which needs the services and controller
      // set above. The field starts false, so only a true value writes back and refreshes.
      UseBitConfig = Model.UseBitConfigFile;
    }

    /// <summary>
    /// Built anew on each read; PageUpdated raises a change for it so bindings fetch the current
    /// list.
    /// </summary>
    public IList<Page> AllPages => emptyPageCollection.Concat(pageService.GetAllPages()).ToList();

    public ICommand ClearAllCommand { get; private set; }

    internal IDisplayViewModel Display { get; private set; }

    public string DisplayName => Display.Title;

    public ObservableCollection<BitOptionViewModel> ParameterBitOptions { get; }

    public string ParameterName => ParameterSetSetController.Name;
    internal IParameterSetController ParameterSetSetController { get; }

    public ICommand ResetAllCommand { get; private set; }

    public ICommand SelectAllCommand { get; private set; }

    public ICommand SetAllToDefaultCommand { get; private set; }

    public bool UseBitConfig
    {
      get => useBitConfig;
      set
      {
        if (SetProperty(ref useBitConfig, value))
        {
          Model.UseBitConfigFile = value;
          RefreshBits();
        }
      }
    }

    public void RefreshBitOptions(ParameterConfiguration parameterConfiguration)
    {
      // Suppresses one push per changed field, since each ModifyOption setter raises
      // PropertyChanged on an item.
      updateBitOptionProperty = false;
      Model = parameterConfiguration;
      // Items are matched to the new list by position, and only up to the shorter of the two, so
      // extra entries on either side are left untouched. ParameterBitOptionsChanged still stores
      // each item's model into the new BitConfig by bit number.
      for (var i = 0; i < Model.BitConfig.Count(); i++)
      {
        if (i == ParameterBitOptions.Count) break;
        ParameterBitOptions[i].ModifyOption(Model.BitConfig[i]);
      }
      updateBitOptionProperty = true;
      UpdateBitOptions();
    }

    public void RefreshBits()
    {
      bitConfigurationService.RefreshBitConfigurations();
      // If no controller is available, or none has a name, nothing is copied and the call returns
      // after the service refresh.
      if (ParameterSetSetController.FirstAvailableParameterController == null) return;

      var parameterController = ParameterSetSetController.ParameterControllers.FirstOrDefault(s =>
        s.IsAvailable && s.Name != null);

      if (parameterController == null) return;

      // Bit options are read from the first named available controller, then written with the
      // UseBitConfig flag to every named available controller.
      var bitConfig = bitConfigurationService.GetBitOptionsValue(parameterController, out bool _);

      foreach (var item in ParameterSetSetController.AvailableParameterControllers)
      {
        if (item.Name != null)
        {
          item.Model.SetValue(nameof(ParameterConfiguration.UseBitConfigFile), UseBitConfig);
          bitConfigurationService.SetBitOptionsValue(item, bitConfig);
        }
      }
    }

    /// <summary>
    /// Unhooks every handler added in the constructor and in CreateItemViewModel, so the display,
    /// page service and items stop calling into this view model.
    /// </summary>
    protected override void OnDisposeManagedResources()
    {
      Display.PropertyChanged -= HandleDisplayPropertyChanged;
      foreach (var parameterBitOption in ParameterBitOptions)
      {
        parameterBitOption.PropertyChanged -= ParameterBitOptionsChanged;
      }
      pageService.PageUpdated -= HandlePageUpdated;
    }

    private bool CanSetAllToDefault()
    {
      return !UseBitConfig &&
               ParameterBitOptions.Any(vm => vm.SetToDefaultCommand.CanExecute(null));
    }

    private BitOptionViewModel CreateItemViewModel(BitConfiguration bitConfiguration)
    {
      var viewModel = new BitOptionViewModel(bitConfiguration);
      viewModel.PropertyChanged += ParameterBitOptionsChanged;
      return viewModel;
    }

    private void HandleDisplayPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(IActiveViewModel.Title)) OnPropertyChanged(nameof(DisplayName));
    }

    private void HandlePageUpdated(object sender, PageEventArgs e)
    {
      OnPropertyChanged(nameof(AllPages));
    }

    private void ParameterBitOptionsChanged(object sender, PropertyChangedEventArgs e)
    {
      if (sender is BitOptionViewModel viewModel)
      {
        // Matched by bit number, not position. An item whose number is missing from BitConfig is
        // not written back, yet the push below still runs.
        var index = Model.BitConfig.FindIndex(d => d.BitNumber == viewModel.Number);
        if (index >= 0)
        {
          Model.BitConfig[index] = viewModel.Model;
        }
      }
      UpdateBitOptions();
    }

    private void ResetAll()
    {
      // Only items with tracked changes run their reset.
      UpdateAllItems(vm => { if (vm.CanReset()) vm.ResetCommand.Execute(null); });
    }

    private void SetActiveState(bool activeState)
    {
      UpdateAllItems(vm => vm.Active = activeState);
    }

    private void SetAllToDefault()
    {
      UpdateAllItems(vm => vm.SetToDefaultCommand.Execute(null));
    }

    /// <summary>
    /// With the flag cleared, each item's PropertyChanged still updates Model.BitConfig, but the
    /// controllers receive one push at the end rather than one per changed item.
    /// </summary>
    private void UpdateAllItems(Action<BitOptionViewModel> action)
    {
      updateBitOptionProperty = false;
      foreach (var item in ParameterBitOptions)
      {
        action(item);
      }
      updateBitOptionProperty = true;
      UpdateBitOptions();
    }

    /// <summary>
    /// Sends the whole configuration, not just the changed bit, to each available controller.
    /// </summary>
    private void UpdateBitOptions()
    {
      if (updateBitOptionProperty)
      {
        foreach (var item in ParameterSetSetController.AvailableParameterControllers)
        {
          bitConfigurationService.SetBitOptionsValue(item, Model);
        }
      }
    }
  }
}
