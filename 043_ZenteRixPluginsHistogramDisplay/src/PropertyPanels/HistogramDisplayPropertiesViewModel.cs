/*
 * Maps the histogram display's settings onto a property grid, each property reading from and
 * writing to the IHistogramDisplayViewModel the base class holds as ViewModel. Setters call
 * SetPropertyValue with the current value, the new value and a lambda that does the write; where
 * it returns true, a dependent property is also announced. GetPropertyReadOnly ties two pairs
 * together: the refresh rate is locked while per-lap refresh is on, and the Y axis maximum is
 * locked while it is set automatically. A static rank map orders the General, Data and Appearance
 * categories.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.CommonDisplayProperties;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.Properties;
using ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces;
using Media = System.Windows.Media;

namespace ZenteRix.Plugins.HistogramDisplay.PropertyPanels
{
    internal sealed class HistogramDisplayPropertiesViewModel : DisplayPropertiesViewModelBase<IHistogramDisplayViewModel>, IConfigurationSortComparer
    {
        /// <summary>
        /// Ranks categories General, Data, then Appearance, keyed by the localized category texts
        /// from this plugin's Resources. The Axes category used further down has no entry in this
        /// map.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
                                                                                {
                                                                                    {Resources.DisplayPropertyCategoryGeneral, 0},
                                                                                    {Resources.DisplayPropertyCategoryData, 1},
                                                                                    {Resources.DisplayPropertyCategoryAppearance, 2}
                                                                                };
        
        [Browsable(false)]
        public ISortComparer SortComparer { get; }

        public HistogramDisplayPropertiesViewModel(IDisplayPropertyService displayPropertyService, IWorkbookService workbookService, ISignalBus signalBus) : base(displayPropertyService, workbookService, signalBus)
        {
            // One comparer per instance over the shared map, exposed as SortComparer for the
            // grid's category ordering.
            SortComparer = new OrderedCategorySortComparer(OrderedCategories);   
        }

        [LocalizedCategory("DisplayPropertyCategoryGeneral", typeof (Resources))]
        [LocalizedDisplayName("DisplayPropertyBackgroundColorName", typeof (Resources))]
        [LocalizedDescription("DisplayPropertyBackgroundColorDescription", typeof (Resources))]
        [Editor(typeof(AtlasColorPropertyEditor),typeof(PropertyEditor))]
        [Display(Order = 2)]
        public Media.Color BackgroundColor
        {
            // The view model's color is converted to a WPF Media.Color with ToMediaColor for the
            // color editor, and back with ToAtlasColor on write. The current value handed to
            // SetPropertyValue is therefore the converted one.
            get { return ViewModel.BackgroundColor.ToMediaColor(); }
            set { SetPropertyValue(BackgroundColor, value, v=> ViewModel.BackgroundColor = v.ToAtlasColor()); }
        }

        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDataAutoRefreshRateHzName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDataAutoRefreshRateHzDescription", typeof(Resources))]
        [Display(Order = 0)]
        public AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            // Shown read-only while RefreshPerLap is true; see GetPropertyReadOnly.
            get { return ViewModel.AutoDataRefreshRateHz; }
            set { SetPropertyValue(AutoDataRefreshRateHz, value, v => ViewModel.AutoDataRefreshRateHz = v); }
        }

        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyRefreshPerLapName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyRefreshPerLapDescription", typeof(Resources))]
        [Display(Order = 1)]
        public bool RefreshPerLap
        {
            get { return ViewModel.RefreshPerLap; }
            set
            {
                // When SetPropertyValue returns true, AutoDataRefreshRateHz is announced too. Its
                // read-only state in GetPropertyReadOnly follows RefreshPerLap, so the grid can
                // re-evaluate it.
                if (SetPropertyValue(RefreshPerLap, value, v => ViewModel.RefreshPerLap = v))
                {
                    NotifyPropertyChanged("AutoDataRefreshRateHz");
                }
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyBinsCount", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyBinsCountDescription", typeof(Resources))]
        [Display(Order = 2)]
        public int BinsCount
        {
            get { return ViewModel.BinsCount; }
            // No range check happens in this class; the value goes to ViewModel.BinsCount as
            // given.
            set { SetPropertyValue(BinsCount, value, v => ViewModel.BinsCount = v); }
        }

        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyMode", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyModeDescription", typeof(Resources))]
        [Display(Order = 3)]
        public HistogramDisplayMode HistogramDisplayMode
        {
            get { return ViewModel.HistogramDisplayMode; }
            set { SetPropertyValue(HistogramDisplayMode, value, v => ViewModel.HistogramDisplayMode = v); }
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyLabelFormatName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyLabelFormatDescription", typeof(Resources))]
        [Display(Order = 0)]
        public LabelFormat LabelFormat
        {
            get { return ViewModel.LabelFormat; }
            set { SetPropertyValue(LabelFormat, value, v => ViewModel.LabelFormat = v); }
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowYAxisAsPercentageName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowYAxisAsPercentageDescription", typeof(Resources))]
        [Display(Order = 2)]
        public bool ShowYAxisAsPercentage
        {
            get { return ViewModel.ShowYAxisAsPercentage; }
            set { SetPropertyValue(ShowYAxisAsPercentage, value, v => ViewModel.ShowYAxisAsPercentage = v); }
        }

        /// <summary>
        /// RefreshProperties.All asks a component-model property grid to re-query every property
        /// after this one changes, which includes the read-only state of YAxisMaximum.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyAutoSetYAxisMaximumName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyAutoSetYAxisMaximumDescription", typeof(Resources))]
        [Display(Order = 3)]
        [RefreshProperties(RefreshProperties.All)]
        public bool AutoSetYAxisMaximum
        {
            get { return ViewModel.AutoSetYAxisMaximum; }
            set
            {
                // Also announces YAxisMaximum when SetPropertyValue returns true, since
                // GetPropertyReadOnly locks that property while this flag is true.
                if (SetPropertyValue(AutoSetYAxisMaximum, value, v => ViewModel.AutoSetYAxisMaximum = v))
                {
                    NotifyPropertyChanged("YAxisMaximum");
                }
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyYAxisMaximumName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyYAxisMaximumDescription", typeof(Resources))]
        [Display(Order = 4)]
        public int YAxisMaximum
        {
            // Editable only while AutoSetYAxisMaximum is false.
            get { return ViewModel.YAxisMaximum; }
            set { SetPropertyValue(YAxisMaximum, value, v => ViewModel.YAxisMaximum = v); }
        }

        /// <summary>
        /// The six Axes properties run from Display Order 0 to 5 within their own category.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowXAxisLabel", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowXAxisLabelDescription", typeof(Resources))]
        [Display(Order = 0)]
        public bool ShowXAxisLabel
        {
            get { return ViewModel.ShowXAxisLabel; }
            set { SetPropertyValue(ShowXAxisLabel, value, v => ViewModel.ShowXAxisLabel = v); }
        }

        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowYAxisLabel", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowYAxisLabelDescription", typeof(Resources))]
        [Display(Order = 1)]
        public bool ShowYAxisLabel
        {
            get { return ViewModel.ShowYAxisLabel; }
            set { SetPropertyValue(ShowYAxisLabel, value, v => ViewModel.ShowYAxisLabel = v); }
        }

        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyAxisFontSize", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyAxisFontSizeDescription", typeof(Resources))]
        [Display(Order = 2)]
        public int AxisFontSize
        {
            get { return ViewModel.AxisFontSize; }
            set { SetPropertyValue(AxisFontSize, value, v => ViewModel.AxisFontSize = v); }
        }

        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowXAxisValues", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowXAxisValuesDescription", typeof(Resources))]
        [Display(Order = 3)]
        public bool ShowXAxisValues
        {
            get { return ViewModel.ShowXAxisValues; }
            set { SetPropertyValue(ShowXAxisValues, value, v => ViewModel.ShowXAxisValues = v); }
        }

        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowFirstAndLastXAxisValues", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowFirstAndLastXAxisValuesDescription", typeof(Resources))]
        [Display(Order = 4)]
        public bool ShowFirstAndLastXAxisValues
        {
            get { return ViewModel.ShowFirstAndLastXAxisValues; }
            set { SetPropertyValue(ShowFirstAndLastXAxisValues, value, v => ViewModel.ShowFirstAndLastXAxisValues = v); }
        }

        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyBinsToLabelsRatio", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyBinsToLabelsRatioDescription", typeof(Resources))]
        [Display(Order = 5)]
        public int BinsToLabelsRatio
        {
            get { return ViewModel.BinsToLabelsRatio; }
            // Passed through unchanged; nothing in this class checks it against BinsCount.
            set { SetPropertyValue(BinsToLabelsRatio, value, v => ViewModel.BinsToLabelsRatio = v); }
        }

        /// <summary>
        /// Computed on every call from the current flags. With RefreshPerLap true,
        /// AutoDataRefreshRateHz reports read-only; with AutoSetYAxisMaximum true, YAxisMaximum
        /// does. For these two names the flag alone decides, with no base call. Every other name is
        /// answered by the base class.
        /// </summary>
        public override bool GetPropertyReadOnly(string propertyName)
        {
            switch (propertyName)
            {
                case "AutoDataRefreshRateHz":
                    return RefreshPerLap;
                case "YAxisMaximum":
                    return AutoSetYAxisMaximum;
                default:
                    return base.GetPropertyReadOnly(propertyName);
            }
        }
    }
}
