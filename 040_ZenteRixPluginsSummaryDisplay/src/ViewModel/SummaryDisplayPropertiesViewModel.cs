/*
 * Exposes the settings of one summary display to a property grid, reading and writing each of them
 * through the ISummaryDisplayViewModel that the base class holds as ViewModel. Getters read the
 * display's current value, converting colours and font families from their stored form where
 * needed. Most setters write back only when the new value differs and the display is selected,
 * then raise change notifications. Attributes supply the localized category, name and description,
 * a colour editor where needed, and the order within each category. GetPropertyReadOnly locks
 * options whose controlling toggle is off, and those toggles' setters notify their dependents.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties;
using DisplayPropertyOptions = ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.Controls.CommonDisplayProperties;
using ZenteRix.Plugins.SummaryDisplay.Enums;
using ZenteRix.Plugins.SummaryDisplay.Interfaces;
using ZenteRix.Plugins.SummaryDisplay.Properties;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;

namespace ZenteRix.Plugins.SummaryDisplay.ViewModel
{
    /// <summary>
    /// Serves both as the grid's data source and, through IConfigurationSortComparer, as the
    /// provider of its category sort comparer. Apart from the comparer, every property here is a
    /// thin adapter with no state of its own, so the display view model remains the only store of
    /// the values shown.
    /// </summary>
    internal sealed class SummaryDisplayPropertiesViewModel : DisplayPropertiesViewModelBase<ISummaryDisplayViewModel>, ISummaryDisplayPropertiesViewModel, IConfigurationSortComparer
    {
        #region Fields

        /// <summary>
        /// Gives each category heading a rank, keyed by its localized text, for
        /// OrderedCategorySortComparer. Data and Appearance both get rank 1, so this table does not
        /// order those two against each other. The keys are read from Resources once, when the type
        /// is first initialized. If two of these resources ever yielded the same text, the
        /// collection initializer's Add would throw during type initialization.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
        {
            { Resources.DisplayPropertyCategoryGeneral, 0 },
            { Resources.DisplayPropertyCategoryData, 1 },
            { Resources.DisplayPropertyCategoryAppearance, 1 },
            { Resources.DisplayPropertyCategoryPlotOptions, 2 },
            { Resources.DisplayPropertyCategoryPlotLimits, 3 },
            { Resources.DisplayPropertyCategorySnapshot, 4 }
        };

        #endregion

        #region IConfigurationSortComparer Members

        /// <summary>
        /// Browsable(false) keeps the comparer itself from being listed as a row in the grid. It is
        /// assigned once in the constructor and never replaced.
        /// </summary>
        [Browsable(false)]
        public ISortComparer SortComparer { get; }

        #endregion

        /// <summary>
        /// Passes all three services to the base class unchanged. The only work done here is
        /// building the comparer over the shared rank table.
        /// </summary>
        public SummaryDisplayPropertiesViewModel(IDisplayPropertyService displayPropertyService, IWorkbookService workbookService, ISignalBus signalBus) :
            base(displayPropertyService, workbookService, signalBus)
        {
            // Each instance gets its own comparer, but all of them share the one static
            // OrderedCategories dictionary. A change to that table therefore changes category
            // ordering for every summary display.
            this.SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }

        #region Overrides

        /// <summary>
        /// Works out read-only state from the current values of the controlling options each time
        /// it is asked, so it keeps no cache. The setters of those controlling options notify their
        /// dependents, which gives the grid a reason to ask again. Any property name without a case
        /// here falls through to the base class.
        /// </summary>
        public override bool GetPropertyReadOnly(string propertyName)
        {
            // The cases match on nameof, so renaming a property keeps its case in step. A property
            // added without a case here is never locked by this class.
            switch(propertyName)
            {
                // Data options
                case nameof(ShareYAxis):
                    // Sharing a Y axis means nothing while no Y axis is shown, so the share toggle
                    // is locked whenever ShowYAxis is false.
                    return !ShowYAxis;
                case nameof(AutoSetSharedYAxisDisplayRange):
                    // The auto-range toggle needs an axis that is both shown and shared. For
                    // example, ShowYAxis true with ShareYAxis false gives !true || !false = true,
                    // so the toggle stays locked.
                    return !ShowYAxis || !ShareYAxis;
                case nameof(SharedYAxisDisplayMinimum):
                // The stacked labels give both bounds the same rule.
                case nameof(SharedYAxisDisplayMaximum):
                    // The bounds are editable only when the axis is shown, shared and not
                    // auto-ranged. ShowYAxis true, ShareYAxis true and AutoSet false give false ||
                    // false || false = false, so both bounds open; turning auto-range on makes the
                    // result true and locks them again.
                    return !ShowYAxis || !ShareYAxis || AutoSetSharedYAxisDisplayRange;

                // Tooltip options
                case nameof(ShowSeriesNameInTooltip):
                // The stacked labels give both tooltip details one rule, since they matter only if
                // a tooltip can appear at all.
                case nameof(ShowTooltipLine):
                    // Only the Never mode locks these two; any other ShowTooltipMode value leaves
                    // both editable.
                    return ShowTooltipMode == ShowTooltipMode.Never;

                // Fixed lap
                case nameof(LapCount):
                    // Equals on the enum gives the same answer as == here. LapCount is locked only
                    // while FixedLapCount is Never, and every other option leaves it editable.
                    return FixedLapCount.Equals(FixedLapCountOption.Never);

                // Critical highlight
                case nameof(CriticalHighlightGapWidth):
                case nameof(CriticalHighlightBorderWidth):
                    // The border and gap widths are locked while critical highlighting is off.
                    // CriticalHighlightColor has no case here, so it follows the base rule even
                    // though the highlight toggle's setter notifies it.
                    return !HighlightCriticalPoints;

                // Warning highlight
                case nameof(WarningHighlightBorderWidth):
                case nameof(WarningHighlightGapWidth):
                    // Warnings follow the same pattern: both widths depend only on
                    // HighlightWarningPoints, and WarningHighlightColor is left to the base rule.
                    return !HighlightWarningPoints;

                default:
                    // Every other property, including all of those in the Appearance and Snapshot
                    // categories, takes whatever read-only rule the base class applies.
                    return base.GetPropertyReadOnly(propertyName);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// General category, Order 2. Display Order numbers restart in each category, so they rank
        /// a row only against the properties that share its category.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryGeneral), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyDisplayBackgroundColourName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyDisplayBackgroundColourDescription), typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 2)]
        public Color BackgroundColor
        {
            // The display stores its own colour type. ToMediaColor converts it on every read to
            // the WPF Color that the colour editor works with.
            get { return ViewModel.BackgroundColor.ToMediaColor(); }
            // Passes the current value, the new value and a write-back action to the base's
            // SetPropertyValue. The action converts back with ToAtlasColor, so the stored form
            // stays the display's own type. Unlike most setters in this class, no equality or
            // selection check is written here.
            set { SetPropertyValue(BackgroundColor, value, v => { ViewModel.BackgroundColor = v.ToAtlasColor(); }); }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryGeneral), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyShowAsPlotName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyShowAsPlotDescription), typeof(Resources))]
        [Display(Order = 3)]
        public bool ShowAsPlot
        {
            get { return ViewModel.ShowAsPlot; }
            set 
            {
                // There are two guards. An unchanged value would only raise a needless
                // notification. A display that is not selected ignores the edit entirely, keeping
                // its old value and raising nothing.
                if (ShowAsPlot == value || !ViewModel.IsSelected)
                    return;

                // The display is written before the notification, so anything that reacts to the
                // notice and reads the getter already sees the new value.
                ViewModel.ShowAsPlot = value;

                NotifyPropertyChanged(nameof(ShowAsPlot));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryData), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyDateAutoRefreshRateHzName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyDataAutoRefreshRateHzDescription), typeof(Resources))]
        [Display(Order = 0)]
        public DisplayPropertyOptions.AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            get { return ViewModel.AutoDataRefreshRateHz; }
            // The refresh rate comes from the aliased common DisplayPropertyOptions type. Like the
            // colour properties, it is written through SetPropertyValue rather than through an
            // explicit guard.
            set { SetPropertyValue(AutoDataRefreshRateHz, value, v => { ViewModel.AutoDataRefreshRateHz = v; }); }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryData), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyDataHideLapsOptionName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyDataHideLapsOptionDescription), typeof(Resources))]
        [Display(Order = 1)]
        public HideLapsOption HideLapsOption
        {
            get { return ViewModel.HideLapsOption; }
            set
            {
                // This uses the same guard as ShowAsPlot. The enum comes from this plugin's own
                // Enums namespace, not from the common options.
                if (HideLapsOption == value || !ViewModel.IsSelected)
                    return;

                ViewModel.HideLapsOption = value;

                NotifyPropertyChanged(nameof(HideLapsOption));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyGridTextFontFamilyName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyGridTextFontFamilyDescription), typeof(Resources))]
        [Display(Order = 0)]
        public System.Windows.Media.FontFamily GridTextFontFamily
        {
            // The display keeps the font family as text. Each read parses that text into a
            // FontFamily through FontFamilyConverter, so the grid sees the parsed family rather
            // than the raw name.
            get { return (System.Windows.Media.FontFamily)FontFamilyConverter.ConvertFromString(ViewModel.GridTextFontFamily); }
            set 
            {
                // The comparison is between the value just parsed from storage and the family
                // chosen in the grid.
                if (GridTextFontFamily == value || !ViewModel.IsSelected)
                    return;

                // The family is stored back as text through the same converter, so the next read
                // parses the form that was written.
                ViewModel.GridTextFontFamily = FontFamilyConverter.ConvertToString(value);

                NotifyPropertyChanged(nameof(GridTextFontFamily));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyGridTextFontSizeName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyGridTextFontSizeDescription), typeof(Resources))]
        [Display(Order = 1)]
        public int GridTextFontSize
        {
            get { return ViewModel.GridTextFontSize; }
            set
            {
                // There is no range check here. Any integer, including zero or a negative one,
                // reaches the display once it differs and the display is selected, unlike
                // PointMarkerSize and LapCount further down.
                if (GridTextFontSize == value || !ViewModel.IsSelected)
                    return;

                ViewModel.GridTextFontSize = value;

                NotifyPropertyChanged(nameof(GridTextFontSize));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyColumnHeaderHeightName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyColumnHeaderHeightDescription), typeof(Resources))]
        [Display(Order = 2)]
        public int DataGridColumnHeaderHeight
        {
            get { return ViewModel.DataGridColumnHeaderHeight; }
            set
            {
                // The header height is also unbounded: any int that differs from the current one
                // is written.
                if (DataGridColumnHeaderHeight == value || !ViewModel.IsSelected)
                    return;

                ViewModel.DataGridColumnHeaderHeight = value;

                NotifyPropertyChanged(nameof(DataGridColumnHeaderHeight));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyColumnHeaderTextColourName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyColumnHeaderTextColourDescription), typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 3)]
        public Color DataGridColumnHeaderTextColour
        {
            // The colour is kept as text. ColorConverter.ConvertFromString returns null for a null
            // string, the as-cast to Color? then yields null, and GetValueOrDefault gives
            // default(Color) with every channel zero. Text that the converter cannot parse throws
            // instead of falling back.
            get { return ((System.Windows.Media.ColorConverter.ConvertFromString(ViewModel.DataGridColumnHeaderTextColour) as System.Nullable<System.Windows.Media.Color>).GetValueOrDefault()); }
            // The colour is written back as text through ConvertToString, the form that the getter
            // parses. No guard is written here; SetPropertyValue receives both the old and the new
            // value.
            set { SetPropertyValue(DataGridColumnHeaderTextColour, value, v => { ViewModel.DataGridColumnHeaderTextColour = v.ConvertToString(); }); }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyColumnHeaderColourName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyColumnHeaderColourDescription), typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 4)]
        public Color DataGridColumnHeaderColour
        {
            // The header background is parsed the same way as the header text colour, so null
            // storage reads as default(Color).
            get { return ((System.Windows.Media.ColorConverter.ConvertFromString(ViewModel.DataGridColumnHeaderColour) as System.Nullable<System.Windows.Media.Color>).GetValueOrDefault()); }
            set
            {
                // The write-back action stores text, keeping the header colour in the same string
                // form as every other colour in the Appearance category.
                SetPropertyValue(DataGridColumnHeaderColour, value, v => { ViewModel.DataGridColumnHeaderColour = v.ConvertToString(); });
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyRowHeightName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyRowHeightDescription), typeof(Resources))]
        [Display(Order = 5)]
        public int RowHeight
        {
            get { return ViewModel.RowHeight; }
            set
            {
                // Row height, like the other grid sizes in this category, is passed through
                // without any bounds check.
                if (RowHeight == value || !ViewModel.IsSelected)
                    return;

                ViewModel.RowHeight = value;

                NotifyPropertyChanged(nameof(RowHeight));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyDefaultRowColourPrimaryName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyDefaultRowColourPrimaryDescription), typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 6)]
        public Color DefaultRowBackColourPrimary
        {
            // The primary and secondary row colours are separate stored strings, each parsed on
            // its own, so a null in one has no effect on the other.
            get { return ((System.Windows.Media.ColorConverter.ConvertFromString(ViewModel.DefaultRowBackColourPrimary) as System.Nullable<System.Windows.Media.Color>).GetValueOrDefault()); }
            set
            {
                // Stores the primary row background as text through the same round trip as the
                // header colours.
                SetPropertyValue(DefaultRowBackColourPrimary, value, v => { ViewModel.DefaultRowBackColourPrimary = v.ConvertToString(); });
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyDefaultRowColourSecondaryName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyDefaultRowColourSecondaryDescription), typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 7)]
        public Color DefaultRowBackColourSecondary
        {
            // The secondary row background is read by the same parse-and-default path as the
            // primary one.
            get { return ((System.Windows.Media.ColorConverter.ConvertFromString(ViewModel.DefaultRowBackColourSecondary) as System.Nullable<System.Windows.Media.Color>).GetValueOrDefault()); }
            set
            {
                // Writing the secondary colour leaves the primary untouched; each action assigns
                // only its own field on the display.
                SetPropertyValue(DefaultRowBackColourSecondary, value, v => { ViewModel.DefaultRowBackColourSecondary = v.ConvertToString(); });
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyDefaultRowTextColourPrimaryName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyDefaultRowTextColourPrimaryDescription), typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 8)]
        public Color DefaultRowTextColourPrimary
        {
            // Text colours for rows use the same string storage as the row backgrounds and the
            // same default on null.
            get { return ((System.Windows.Media.ColorConverter.ConvertFromString(ViewModel.DefaultRowTextColourPrimary) as System.Nullable<System.Windows.Media.Color>).GetValueOrDefault()); }
            set
            {
                // Only the primary text colour is written here, converted to text.
                SetPropertyValue(DefaultRowTextColourPrimary, value, v => { ViewModel.DefaultRowTextColourPrimary = v.ConvertToString(); });
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyDefaultRowTextColourSecondaryName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyDefaultRowTextColourSecondaryDescription), typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 9)]
        public Color DefaultRowTextColourSecondary
        {
            // The secondary row text colour is read independently of the primary one.
            get { return ((System.Windows.Media.ColorConverter.ConvertFromString(ViewModel.DefaultRowTextColourSecondary) as System.Nullable<System.Windows.Media.Color>).GetValueOrDefault()); }
            set
            {
                // The secondary text colour is stored as text, matching what the getter parses.
                SetPropertyValue(DefaultRowTextColourSecondary, value, v => { ViewModel.DefaultRowTextColourSecondary = v.ConvertToString(); });
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyShowGridName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyShowGridDescription), typeof(Resources))]
        [Display(Order = 10)]
        public bool ShowGrid
        {
            get { return ViewModel.ShowGrid; }
            set 
            {
                // Toggling the grid lines does not change whether GridColour is editable, because
                // GetPropertyReadOnly has no case for it. No extra notification follows.
                if (ShowGrid == value || !ViewModel.IsSelected)
                    return;

                ViewModel.ShowGrid = value;

                NotifyPropertyChanged(nameof(ShowGrid));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyGridColourName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyGridColourDescription), typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 11)]
        public Color GridColour
        {
            // GridColour is the Appearance-category colour kept as text. GridColor in Plot Options
            // is a separate property backed by a Color, so the two are set independently.
            get { return ((System.Windows.Media.ColorConverter.ConvertFromString(ViewModel.GridColour) as System.Nullable<System.Windows.Media.Color>).GetValueOrDefault()); }
            set { SetPropertyValue(GridColour, value, v => { ViewModel.GridColour = v.ConvertToString(); }); }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyShowLapNumberName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyShowLapNumberDescription), typeof(Resources))]
        [Display(Order = 12)]
        public bool ShowLapNumber
        {
            get { return ViewModel.ShowLapNumber; }
            set 
            {
                // The three lap label toggles are independent. None of them affects another's
                // read-only state, so each raises only its own notice.
                if (ShowLapNumber == value || !ViewModel.IsSelected)
                    return;

                ViewModel.ShowLapNumber = value;

                NotifyPropertyChanged(nameof(ShowLapNumber));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyShowLapNameName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyShowLapNameDescription), typeof(Resources))]
        [Display(Order = 13)]
        public bool ShowLapName
        {
            get { return ViewModel.ShowLapName; }
            set
            {
                // The lap name toggle can be on while the lap number is off, or the other way
                // round; nothing here ties the two together.
                if (ShowLapName == value || !ViewModel.IsSelected)
                    return;

                ViewModel.ShowLapName = value;

                NotifyPropertyChanged(nameof(ShowLapName));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyShowLapTimeName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyShowLapTimeDescription), typeof(Resources))]
        [Display(Order = 14)]
        public bool ShowLapTime
        {
            get { return ViewModel.ShowLapTime; }
            set 
            {
                // The lap time toggle is guarded in the same way, with no dependents to notify.
                if (ShowLapTime == value || !ViewModel.IsSelected)
                    return;

                ViewModel.ShowLapTime = value;

                NotifyPropertyChanged(nameof(ShowLapTime));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsShowYAxisName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsShowYAxisDescription), typeof(Resources))]
        [Display(Order = 1)]
        public bool ShowYAxis
        {
            get { return ViewModel.ShowYAxis; }
            set 
            {
                if (ShowYAxis == value || !ViewModel.IsSelected)
                    return;

                // Write first, then notify. The dependents' read-only rules read ShowYAxis through
                // this class's getter, which reads the display.
                ViewModel.ShowYAxis = value;

                NotifyPropertyChanged(nameof(ShowYAxis));
                // ShareYAxis and AutoSetSharedYAxisDisplayRange have read-only rules that test
                // ShowYAxis, so their rows are notified along with this one.
                NotifyPropertyChanged(nameof(ShareYAxis));
                NotifyPropertyChanged(nameof(AutoSetSharedYAxisDisplayRange));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsShareYAxisName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsShareYAxisDescription), typeof(Resources))]
        [Display(Order = 2)]
        public bool ShareYAxis
        {
            get { return ViewModel.ShareYAxis; }
            set
            {
                if (ShareYAxis == value || !ViewModel.IsSelected)
                    return;

                ViewModel.ShareYAxis = value;

                // The auto-range toggle's read-only rule tests ShareYAxis, so it is notified as
                // well.
                NotifyPropertyChanged(nameof(ShareYAxis));
                NotifyPropertyChanged(nameof(AutoSetSharedYAxisDisplayRange));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsAutoSetSharedYAxisDisplayRangeName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsAutoSetSharedYAxisDisplayRangeDescription), typeof(Resources))]
        [Display(Order = 3)]
        public bool AutoSetSharedYAxisDisplayRange
        {
            get { return ViewModel.AutoSetSharedYAxisDisplayRange; }
            set 
            {
                if (AutoSetSharedYAxisDisplayRange == value || !ViewModel.IsSelected)
                    return;

                ViewModel.AutoSetSharedYAxisDisplayRange = value;

                // Both bounds have read-only rules that test this flag, so each is notified after
                // the change.
                NotifyPropertyChanged(nameof(AutoSetSharedYAxisDisplayRange));
                NotifyPropertyChanged(nameof(SharedYAxisDisplayMinimum));
                NotifyPropertyChanged(nameof(SharedYAxisDisplayMaximum));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsSharedYAxisDisplayMinimumName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsSharedYAxisDisplayMinimumDescription), typeof(Resources))]
        [Display(Order = 4)]
        public double SharedYAxisDisplayMinimum
        {
            get { return ViewModel.SharedYAxisDisplayMinimum; }
            set
            {
                // This is an exact double comparison. NaN is never equal to itself, so setting NaN
                // always writes. Each bound is stored on its own, and neither setter compares the
                // minimum with the maximum.
                if (SharedYAxisDisplayMinimum == value || !ViewModel.IsSelected)
                    return;

                ViewModel.SharedYAxisDisplayMinimum = value;

                NotifyPropertyChanged(nameof(SharedYAxisDisplayMinimum));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsSharedYAxisDisplayMaximumName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsSharedYAxisDisplayMaximumDescription), typeof(Resources))]
        [Display(Order = 5)]
        public double SharedYAxisDisplayMaximum
        {
            get { return ViewModel.SharedYAxisDisplayMaximum; }
            set
            {
                // The maximum uses the same exact comparison and the same selection guard as the
                // minimum.
                if (SharedYAxisDisplayMaximum == value || !ViewModel.IsSelected)
                    return;

                ViewModel.SharedYAxisDisplayMaximum = value;

                NotifyPropertyChanged(nameof(SharedYAxisDisplayMaximum));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsAxisColorName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsAxisColorDescription), typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 6)]
        public Color AxisColor
        {
            // Unlike the string-backed colours above, this is kept on the display as a WPF Color,
            // so it is read and written with no conversion.
            get { return ViewModel.AxisColor; }
            set 
            {
                if (AxisColor == value || !ViewModel.IsSelected)
                    return;

                ViewModel.AxisColor = value;

                NotifyPropertyChanged(nameof(AxisColor));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsGridColorName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsGridColorDescription), typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 7)]
        public Color GridColor
        {
            // This is the Plot Options grid colour, a Color distinct from the text-backed
            // GridColour in Appearance.
            get { return ViewModel.GridColor; }
            set 
            {
                if (GridColor == value || !ViewModel.IsSelected)
                    return;

                ViewModel.GridColor = value;

                NotifyPropertyChanged(nameof(GridColor));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsShowLegendName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsShowLegendDescription), typeof(Resources))]
        [Display(Order = 8)]
        public bool ShowLegend
        {
            get { return ViewModel.ShowLegend; }
            set
            {
                // LegendPosition has no read-only rule tied to this toggle, so hiding the legend
                // raises only this notice.
                if (ShowLegend == value || !ViewModel.IsSelected)
                    return;

                ViewModel.ShowLegend = value;

                NotifyPropertyChanged(nameof(ShowLegend));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsLegendPositionName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsLegendPositionDescription), typeof(Resources))]
        [Display(Order = 9)]
        public LegendPosition LegendPosition
        {
            get { return ViewModel.LegendPosition; }
            set 
            {
                // The position is written even while the legend is hidden, because nothing here
                // locks it.
                if (LegendPosition == value || !ViewModel.IsSelected)
                    return;

                ViewModel.LegendPosition = value;

                NotifyPropertyChanged(nameof(LegendPosition));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsShowTooltipModeName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsShowTooltipModeDescription), typeof(Resources))]
        [Display(Order = 10)]
        public ShowTooltipMode ShowTooltipMode
        {
            get { return ViewModel.ShowTooltipMode; }
            set
            {
                // Both tooltip details lock when the mode is Never.
                if (ShowTooltipMode == value || !ViewModel.IsSelected)
                    return;

                ViewModel.ShowTooltipMode = value;

                // Both details are notified after any mode change, including a change between two
                // non-Never modes where their lock state does not move.
                NotifyPropertyChanged(nameof(ShowTooltipMode));
                NotifyPropertyChanged(nameof(ShowSeriesNameInTooltip));
                NotifyPropertyChanged(nameof(ShowTooltipLine));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsShowSeriesNameInTooltipName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsShowSeriesNameInTooltipDescription), typeof(Resources))]
        [Display(Order = 11)]
        public bool ShowSeriesNameInTooltip
        {
            get { return ViewModel.ShowSeriesNameInTooltip; }
            set 
            {
                // This toggle has no dependents; its own lock comes from ShowTooltipMode.
                if (ShowSeriesNameInTooltip == value || !ViewModel.IsSelected)
                    return;

                ViewModel.ShowSeriesNameInTooltip = value;

                NotifyPropertyChanged(nameof(ShowSeriesNameInTooltip));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsShowTooltipLineName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsShowTooltipLineDescription), typeof(Resources))]
        [Display(Order = 12)]
        public bool ShowTooltipLine
        {
            get { return ViewModel.ShowTooltipLine; }
            set
            {
                // The tooltip line is guarded the same way as the series-name toggle, and is
                // likewise locked only by the Never mode.
                if (ShowTooltipLine == value || !ViewModel.IsSelected)
                    return;

                ViewModel.ShowTooltipLine = value;

                NotifyPropertyChanged(nameof(ShowTooltipLine));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsShowPointMarkersName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsShowPointMarkersDescription), typeof(Resources))]
        [Display(Order = 13)]
        public bool ShowPointMarkers
        {
            get { return ViewModel.ShowPointMarkers; }
            set 
            {
                // PointMarkerSize stays editable whatever this toggle holds, since no read-only
                // case ties them together.
                if (ShowPointMarkers == value || !ViewModel.IsSelected)
                    return;

                ViewModel.ShowPointMarkers = value;

                NotifyPropertyChanged(nameof(ShowPointMarkers));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsPointMarkerSizeName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsPointMarkerSizeDescription), typeof(Resources))]
        [Display(Order = 14)]
        public int PointMarkerSize
        {
            get { return ViewModel.PointMarkerSize; }
            set 
            {
                // Sizes of zero or below are dropped without notice. Setting 0 or -3 leaves the
                // stored size as it was, while 1 is accepted.
                if (PointMarkerSize == value || !ViewModel.IsSelected || value <= 0)
                    return;

                ViewModel.PointMarkerSize = value;

                NotifyPropertyChanged(nameof(PointMarkerSize));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsFixedLapCountName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsFixedLapCountDescription), typeof(Resources))]
        [Display(Order = 15)]
        public FixedLapCountOption FixedLapCount
        {
            get { return ViewModel.FixedLapCount; }
            set 
            {
                if (FixedLapCount == value || !ViewModel.IsSelected)
                    return;

                ViewModel.FixedLapCount = value;

                // LapCount's read-only rule tests FixedLapCount, so LapCount is notified along
                // with it.
                NotifyPropertyChanged(nameof(FixedLapCount));
                NotifyPropertyChanged(nameof(LapCount));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotOptions), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotOptionsLapCountName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotOptionsLapCountDescription), typeof(Resources))]
        [Display(Order = 16)]
        public int LapCount
        {
            get { return ViewModel.LapCount; }
            set 
            {
                // A lap count must be at least 1, so 0 or any negative value is ignored. The value
                // is accepted whatever FixedLapCount holds, because the lock applies only in the
                // grid.
                if (LapCount == value || !ViewModel.IsSelected || value <= 0)
                     return;

                ViewModel.LapCount = value;

                NotifyPropertyChanged(nameof(LapCount));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotLimits), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotLimitsShowCriticalLimitLinesName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotLimitsShowCriticalLimitLinesDescription), typeof(Resources))]
        [Display(Order = 0)]
        public bool ShowCriticalLimitLines
        {
            get { return ViewModel.ShowCriticalLimitLines; }
            set
            {
                // Showing the critical limit lines is separate from highlighting critical points;
                // this toggle locks nothing.
                if (ShowCriticalLimitLines == value || !ViewModel.IsSelected)
                    return;

                ViewModel.ShowCriticalLimitLines = value;

                NotifyPropertyChanged(nameof(ShowCriticalLimitLines));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotLimits), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotLimitsHighlightCriticalPointsName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotLimitsHighlightCriticalPointsDescription), typeof(Resources))]
        [Display(Order = 1)]
        public bool HighlightCriticalPoints
        {
            get { return ViewModel.HighlightCriticalPoints; }
            set
            {
                if (HighlightCriticalPoints == value || !ViewModel.IsSelected)
                    return;

                ViewModel.HighlightCriticalPoints = value;

                // All three critical highlight settings are notified, the colour included,
                // although GetPropertyReadOnly locks only the two widths.
                NotifyPropertyChanged(nameof(HighlightCriticalPoints));
                NotifyPropertyChanged(nameof(CriticalHighlightColor));
                NotifyPropertyChanged(nameof(CriticalHighlightBorderWidth));
                NotifyPropertyChanged(nameof(CriticalHighlightGapWidth));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotLimits), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotLimitsCriticalHighlightColorName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotLimitsCriticalHighlightColorDescription), typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 2)]
        public Color CriticalHighlightColor
        {
            get { return ViewModel.CriticalHighlightColor; }
            set 
            {
                // Color is a value type, so == compares colour values rather than references.
                if (CriticalHighlightColor == value || !ViewModel.IsSelected)
                    return;

                ViewModel.CriticalHighlightColor = value;

                NotifyPropertyChanged(nameof(CriticalHighlightColor));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotLimits), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotLimitsCriticalHighlightBorderWidthName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotLimitsCriticalHighlightBorderWidthDescription), typeof(Resources))]
        [Display(Order = 3)]
        public int CriticalHighlightBorderWidth
        {
            get { return ViewModel.CriticalHighlightBorderWidth; }
            set 
            {
                // Border width is kept within 1 to 10 inclusive. A value of 10 is written, while
                // 11 or 0 is ignored, as is any value while the display is not selected.
                if (CriticalHighlightBorderWidth == value || !ViewModel.IsSelected || value < 1 || value > 10)
                    return;

                ViewModel.CriticalHighlightBorderWidth = value;

                NotifyPropertyChanged(nameof(CriticalHighlightBorderWidth));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotLimits), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotLimitsCriticalHighlightGapWidthName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotLimitsCriticalHighlightGapWidthDescription), typeof(Resources))]
        [Display(Order = 4)]
        public int CriticalHighlightGapWidth
        {
            get { return ViewModel.CriticalHighlightGapWidth; }
            set 
            {
                // Gap width allows 0 up to 25 inclusive, so unlike the border a zero gap is
                // accepted. A value of 26 or -1 is ignored.
                if (CriticalHighlightGapWidth == value || !ViewModel.IsSelected || value < 0 || value > 25)
                    return;

                ViewModel.CriticalHighlightGapWidth = value;

                NotifyPropertyChanged(nameof(CriticalHighlightGapWidth));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotLimits), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotLimitsShowWarningLimitLinesName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotLimitsShowWarningLimitLinesDescription), typeof(Resources))]
        [Display(Order = 5)]
        public bool ShowWarningLimitLines
        {
            get { return ViewModel.ShowWarningLimitLines; }
            set
            {
                // Like the critical limit lines, the warning limit lines are independent of point
                // highlighting.
                if (ShowWarningLimitLines == value || !ViewModel.IsSelected)
                    return;

                ViewModel.ShowWarningLimitLines = value;

                NotifyPropertyChanged(nameof(ShowWarningLimitLines));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotLimits), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotLimitsHighlightWarningPointsName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotLimitsHighlightWarningPointsDescription), typeof(Resources))]
        [Display(Order = 6)]
        public bool HighlightWarningPoints
        {
            get { return ViewModel.HighlightWarningPoints; }
            set
            {
                if (HighlightWarningPoints == value || !ViewModel.IsSelected)
                    return;

                ViewModel.HighlightWarningPoints = value;

                // This mirrors the critical toggle: the colour and both widths are notified, while
                // only the widths can be locked.
                NotifyPropertyChanged(nameof(HighlightWarningPoints));
                NotifyPropertyChanged(nameof(WarningHighlightColor));
                NotifyPropertyChanged(nameof(WarningHighlightBorderWidth));
                NotifyPropertyChanged(nameof(WarningHighlightGapWidth));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotLimits), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotLimitsWarningHighlightColorName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotLimitsWarningHighlightColorDescription), typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 7)]
        public Color WarningHighlightColor
        {
            get { return ViewModel.WarningHighlightColor; }
            set 
            {
                // The warning colour is stored as a Color, separately from the critical one, so
                // the two can differ.
                if (WarningHighlightColor == value || !ViewModel.IsSelected)
                    return;

                ViewModel.WarningHighlightColor = value;

                NotifyPropertyChanged(nameof(WarningHighlightColor));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotLimits), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotLimitsWarningHighlightBorderWidthName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotLimitsWarningHighlightBorderWidthDescription), typeof(Resources))]
        [Display(Order = 8)]
        public int WarningHighlightBorderWidth
        {
            get { return ViewModel.WarningHighlightBorderWidth; }
            set
            {
                // Uses the same 1 to 10 window as the critical border width. The two are stored
                // separately, so they can hold different values.
                if (WarningHighlightBorderWidth == value || !ViewModel.IsSelected || value < 1 || value > 10)
                    return;

                ViewModel.WarningHighlightBorderWidth = value;

                NotifyPropertyChanged(nameof(WarningHighlightBorderWidth));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryPlotLimits), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyPlotLimitsWarningHighlightGapWidthName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyPlotLimitsWarningHighlightGapWidthDescription), typeof(Resources))]
        [Display(Order = 9)]
        public int WarningHighlightGapWidth
        {
            get { return ViewModel.WarningHighlightGapWidth; }
            set 
            {
                // Uses the same 0 to 25 window as the critical gap, again stored apart from it.
                if (WarningHighlightGapWidth == value || !ViewModel.IsSelected || value < 0 || value > 25)
                    return;

                ViewModel.WarningHighlightGapWidth = value;

                NotifyPropertyChanged(nameof(WarningHighlightGapWidth));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategorySnapshot), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertySnapshotFileFormatName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertySnapshotFileFormatDescription), typeof(Resources))]
        [Display(Order = 0)]
        public PluginDisplayPropertyOptions.SnapshotFileFormat SnapshotFileFormat
        {
            get { return ViewModel.SnapshotFileFormat; }
            set
            {
                // SnapshotFileFormat comes from PluginDisplayPropertyOptions, a different options
                // type from the DisplayPropertyOptions alias used for the refresh rate.
                if (SnapshotFileFormat == value || !ViewModel.IsSelected)
                    return;

                ViewModel.SnapshotFileFormat = value;

                NotifyPropertyChanged(nameof(SnapshotFileFormat));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategorySnapshot), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertySnapshotFilenameName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertySnapshotFilenameDescription), typeof(Resources))]
        [Display(Order = 1)]
        public string SnapshotFilename
        {
            get { return ViewModel.SnapshotFilename; }
            set 
            {
                // String == compares contents ordinally, so "Data.csv" and "data.csv" count as a
                // change. A null name is accepted, and no filename check happens here.
                if (SnapshotFilename == value || !ViewModel.IsSelected)
                    return;

                ViewModel.SnapshotFilename = value;

                NotifyPropertyChanged(nameof(SnapshotFilename));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategorySnapshot), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertySnapshotExportTypeName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertySnapshotExportTypeDescription), typeof(Resources))]
        [Display(Order = 2)]
        public PluginDisplayPropertyOptions.SnapshotExportType SnapshotExportType
        {
            get { return ViewModel.SnapshotExportType; }
            set
            {
                // The export type is another PluginDisplayPropertyOptions enum, guarded like the
                // format.
                if (SnapshotExportType == value || !ViewModel.IsSelected)
                    return;

                ViewModel.SnapshotExportType = value;

                NotifyPropertyChanged(nameof(SnapshotExportType));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategorySnapshot), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyIncludeHiddenColumnsName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyIncludeHiddenColumnsDescription), typeof(Resources))]
        [Display(Order = 3)]
        public bool IncludeHiddenColumns
        {
            get { return ViewModel.IncludeHiddenColumns; }
            set
            {
                // Whether hidden columns are included is stored as a flag with no dependents.
                if (IncludeHiddenColumns == value || !ViewModel.IsSelected)
                    return;

                ViewModel.IncludeHiddenColumns = value;

                NotifyPropertyChanged(nameof(IncludeHiddenColumns));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategorySnapshot), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyExportColumnHeadersName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyExportColumnHeadersDescription), typeof(Resources))]
        [Display(Order = 4)]
        public bool ExportColumnHeaders
        {
            get { return ViewModel.ExportColumnHeaders; }
            set 
            {
                // The column header flag has no read-only rule and notifies only itself.
                if (ExportColumnHeaders == value || !ViewModel.IsSelected)
                    return;

                ViewModel.ExportColumnHeaders = value;

                NotifyPropertyChanged(nameof(ExportColumnHeaders));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategorySnapshot), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyAutomaticSnapshotsName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyAutomaticSnapshotsDescription), typeof(Resources))]
        [Display(Order = 5)]
        public bool AutomaticSnapshots
        {
            get { return ViewModel.AutomaticSnapshots; }
            set 
            {
                // Automatic snapshots are switched by a plain flag. The snapshot format, name and
                // export type stay editable whatever it holds.
                if (AutomaticSnapshots == value || !ViewModel.IsSelected)
                    return;

                ViewModel.AutomaticSnapshots = value;

                NotifyPropertyChanged(nameof(AutomaticSnapshots));
            }
        }

        #endregion
    }
}
