/*
 * Exposes the PCU dash display's settings to a property grid, forwarding each editable property to
 * the wrapped PcuDashViewModel through SetPropertyValue. Choosing a different PCU dash reloads its
 * raw file list from the data service, puts RawFileData.Auto in front and selects that entry. A
 * RawFileCollectionChanged signal reloads the list but keeps the current selection. The static
 * OrderedCategories table sorts categories as General, Data, then Appearance.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;
using CDSimClient.Interop.Pcu;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.PCUDash.Interfaces;
using ZenteRix.Plugins.PCUDash.Models;
using ZenteRix.Plugins.PCUDash.Properties;
using ZenteRix.Plugins.PCUDash.Signals;
using ZenteRix.Plugins.PCUDash.Views;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;

namespace ZenteRix.Plugins.PCUDash.ViewModels
{
  internal sealed class PcuDashPropertiesViewModel : DisplayPropertiesViewModelBase<PcuDashViewModel>, IConfigurationSortComparer
  {
    public PcuDashPropertiesViewModel(IPcuDashDataService pcuDashDataService,
                                        IDisplayPropertyService displayPropertyService,
                                         IWorkbookService workbookService,
                                        ISignalBus signalBus)
      : base(displayPropertyService, workbookService, signalBus)
    {
      // OrderedCategories is static, so it is already built here even though it is declared
      // further down.
      SortComparer = new OrderedCategorySortComparer(OrderedCategories);
      _pcuDashDataService = pcuDashDataService;
      // The subscription goes into Disposables so it ends with this view model, and the handler
      // runs on the UI thread where the grid's change notifications are raised.
      Disposables.AddSubscriptionOnUiThread<RawFileCollectionChanged>(signalBus, HandleRawFileCollectionChanged);
    }

    [Browsable(false)]
    public RawFileData ActiveRawFileData => ViewModel.ActiveRawFileData;

    [Browsable(false)]
    public IList<RawFileData> RawFileDataCollection
    {
      get => ViewModel.RawFileDataCollection;
      set => ViewModel.RawFileDataCollection = value;
    }

    [Browsable(false)]
    public IReadOnlyList<PcuDashInfo> PcuDashCollection => ViewModel.PcuDashCollection;

    [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
    [LocalizedDisplayName("DisplayPropertyDateAutoRefreshRateHzName", typeof(Resources))]
    [LocalizedDescription("DisplayPropertyDataAutoRefreshRateHzDescription", typeof(Resources))]
    [Display(Order = 0)]
    public AutoDataRefreshRatesHz AutoDataRefreshRateHz
    {
      get => ViewModel.AutoDataRefreshRateHz;
      set => SetPropertyValue(AutoDataRefreshRateHz, value, v => ViewModel.AutoDataRefreshRateHz = v);
    }

    [LocalizedCategory("DisplayPropertyCategoryGeneral", typeof(Resources))]
    [LocalizedDisplayName("DisplayPropertyDisplayBackgroundColorName", typeof(Resources))]
    [LocalizedDescription("DisplayPropertyDisplayBackgroundColorDescription", typeof(Resources))]
    [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
    [Display(Order = 2)]
    public Color BackgroundColor
    {
      // The wrapped view model stores an Atlas colour, so every read and write converts between it
      // and a WPF media colour.
      get => ViewModel.BackgroundColor.ToMediaColor();
      set => SetPropertyValue(BackgroundColor, value, v => ViewModel.BackgroundColor = v.ToAtlasColor());
    }

    [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
    [LocalizedDisplayName("DisplayPropertyHorizontalAlignmentColorName", typeof(Resources))]
    [LocalizedDescription("DisplayPropertyHorizontalAlignmentDescription", typeof(Resources))]
    public AtlasHorizontalAlignment HorizontalAlignment
    {
      get => ViewModel.HorizontalAlignment;
      set => SetPropertyValue(HorizontalAlignment, value, v => ViewModel.HorizontalAlignment = v);
    }

    /// <summary>
    /// Within the Data category, Display Order puts refresh rate (0) before raw file (1) and
    /// product type (2).
    /// </summary>
    [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
    [LocalizedDisplayName("DisplayPropertyConfigDisplayRawFileName", typeof(Resources))]
    [LocalizedDescription("DisplayPropertyConfigDisplayRawFileDescription", typeof(Resources))]
    [Editor(typeof(RawFileDataPropertyEditor), typeof(PropertyEditor))]
    [TypeConverter(typeof(RawFileDataTypeConverter))]
    [Display(Order = 1)]
    public RawFileData RawFileData
    {
      get => ViewModel.RawFileData;
      set => SetPropertyValue(RawFileData, value, v => ViewModel.RawFileData = v);
    }
    [Browsable(false)]
    public ISortComparer SortComparer { get; }

    [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
    [LocalizedDisplayName("DisplayPropertyVerticalAlignmentName", typeof(Resources))]
    [LocalizedDescription("DisplayPropertyVerticalAlignmentDescription", typeof(Resources))]
    public AtlasVerticalAlignment VerticalAlignment
    {
      get => ViewModel.VerticalAlignment;
      set => SetPropertyValue(VerticalAlignment, value, v => ViewModel.VerticalAlignment = v);
    }

    [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
    [LocalizedDisplayName("DisplayPropertyProductTypeName", typeof(Resources))]
    [LocalizedDescription("DisplayPropertyProductTypeNameDescription", typeof(Resources))]
    [Editor(typeof(PcuDashInfoPropertyEditor), typeof(PropertyEditor))]
    [Display(Order = 2)]
    public string SelectedPcuDashDisplayName
    {
      get => ViewModel.SelectedPcuDashDisplayName;
      set
      {
        // ResetRawFileCollection runs only when SetPropertyValue returns true, replacing the raw
        // file list and resetting the selection.
        if(SetPropertyValue(SelectedPcuDashDisplayName, value, v => ViewModel.SelectedPcuDashDisplayName = v))
        {
          ResetRawFileCollection();
        }
      }
    }

    /// <summary>
    /// RawFileData and SelectedPcuDashDisplayName are offered as choice lists, and every other
    /// property falls back to the base class.
    /// </summary>
    public override bool GetPropertyHasStandardValues(string propertyName)
    {
      switch(propertyName)
      {
        case nameof(RawFileData):
          return true;
        case nameof(SelectedPcuDashDisplayName):
          return true;
        default:
          return base.GetPropertyHasStandardValues(propertyName);
      }
    }
    public override IEnumerable GetPropertyStandardValues(string propertyName)
    {
      switch(propertyName)
      {
        case nameof(RawFileData):
          return RawFileDataCollection;
        case nameof(SelectedPcuDashDisplayName):
          return PcuDashCollection;
        default:
          return base.GetPropertyStandardValues(propertyName);
      }
    }

    /// <summary>
    /// Reloads the list for the current product without changing the selection, then notifies so
    /// the grid rereads the selected and active raw file.
    /// </summary>
    private void HandleRawFileCollectionChanged(RawFileCollectionChanged payload)
    {
      RefreshRawCollection();
      NotifyPropertyChanged(nameof(ActiveRawFileData));
      NotifyPropertyChanged(nameof(RawFileData));
    }
    /// <summary>
    /// The refreshed list starts with RawFileData.Auto, so after a product change the selection
    /// becomes Auto. Assigning through the RawFileData property passes the change to the wrapped
    /// view model via SetPropertyValue.
    /// </summary>
    private void ResetRawFileCollection()
    {
      RefreshRawCollection();
      RawFileData = RawFileDataCollection.FirstOrDefault();
      NotifyPropertyChanged(nameof(ActiveRawFileData));
      NotifyPropertyChanged(nameof(RawFileData));
    }
    private void RefreshRawCollection()
    {
      var rawFileCollection = _pcuDashDataService.GetRawFileCollectionByDisplayName(SelectedPcuDashDisplayName);
      // Insert needs a mutable list from the data service. Auto goes at index 0 so it heads the
      // drop-down, so a product with files A and B yields Auto, A, B.
      rawFileCollection.Insert(0, RawFileData.Auto);
      RawFileDataCollection = rawFileCollection;
      NotifyPropertyChanged(nameof(RawFileDataCollection));
    }

    private readonly IPcuDashDataService _pcuDashDataService;

    #region Ordered categories
    /// <summary>
    /// Keys are the localized category names, read once at type initialisation, and each value is
    /// that category's sort rank.
    /// </summary>
    private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>()
    {
      { Resources.DisplayPropertyCategoryGeneral, 0 },
      { Resources.DisplayPropertyCategoryData, 1 },
      { Resources.DisplayPropertyCategoryAppearance, 2 }
    };
    #endregion

  }
}
