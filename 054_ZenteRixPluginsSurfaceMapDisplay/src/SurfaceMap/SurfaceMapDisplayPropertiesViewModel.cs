/*
 * Exposes the surface map display's settings to a property grid, with each property reading from
 * and writing to the wrapped ISurfaceMapDisplayViewModel held by the base class. Every setter
 * routes its write through SetPropertyValue, passing the current value, the new value, a lambda
 * that applies it to the view model, and the property name. Several setters then raise change
 * notifications for the properties whose editability they control. GetPropertyReadOnly turns those
 * dependencies into read-only rules, such as locking the map styling until MapDefinition names a
 * file ending in .3d. Category order comes from the static OrderedCategories table through the
 * comparer built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;

using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;
using ZenteRix.Plugins.SurfaceMapDisplay.Enums;
using ZenteRix.Plugins.SurfaceMapDisplay.Interfaces;
using ZenteRix.Plugins.SurfaceMapDisplay.Properties;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;

namespace ZenteRix.Plugins.SurfaceMapDisplay.SurfaceMap
{
    // All display properties must support localization, using the pattern below.
    // For each public localized resource that needs to be surfaced through the 
    // property grid, add the following:
    //    - A LocalizedDescription, to describe the property.
    //    - A LocalizedCategory, to label the category that the property will be stored in.
    //    - A LocalizedDisplayName, to relabel the property.
    internal sealed class SurfaceMapDisplayPropertiesViewModel : DisplayPropertiesViewModelBase<ISurfaceMapDisplayViewModel>, IConfigurationSortComparer
    {
        /// <summary>
        /// The three services are handed unchanged to the base class, which supplies ViewModel,
        /// SetPropertyValue and NotifyPropertyChanged to every property below.
        /// </summary>
        public SurfaceMapDisplayPropertiesViewModel(IDisplayPropertyService displayPropertyService, IWorkbookService workbookService, ISignalBus signalBus) : 
            base(displayPropertyService, workbookService, signalBus)
        {
            // OrderedCategories is a static field, so it is filled before any instance constructor
            // runs, and every instance passes that same dictionary. It only has entries for
            // General, Data and Map. The Data Series, Axes and Label categories used below have no
            // entry, so where they appear is left to OrderedCategorySortComparer.
            this.SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }

        /// <summary>
        /// Browsable(false) keeps this member out of the grid's rows. It exists only to satisfy
        /// IConfigurationSortComparer.
        /// </summary>
        [Browsable(false)]
        public ISortComparer SortComparer { get; }

        [LocalizedCategory("DisplayPropertyCategoryGeneral", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyBackgroundColorName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyBackgroundColorDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 2)]
        public Color BackgroundColor
        {
            get
            {
                // The view model stores its own color type, so the value is converted to a WPF
                // Color for the grid's color editor.
                return ViewModel.BackgroundColor.ToMediaColor();
            }
            set
            {
                // The setter converts back with ToAtlasColor inside the lambda. The converted
                // current value is what SetPropertyValue receives as the old value.
                SetPropertyValue(this.BackgroundColor, value, v => ViewModel.BackgroundColor = v.ToAtlasColor(), "BackgroundColor");
            }
        }

        /// <summary>
        /// Display(Order) values restart in each category here: RefreshPerLap and DataPointMode are
        /// 0 and 1 in Data, while BackgroundColor is 2 in General.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyRefreshPerLapName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyRefreshPerLapDescription", typeof(Resources))]
        [Display(Order = 0)]
        public bool RefreshPerLap
        {
            get
            {
                return ViewModel.RefreshPerLap;
            }
            set
            {
                SetPropertyValue(this.RefreshPerLap, value, v => ViewModel.RefreshPerLap = v, "RefreshPerLap");
            }
        }

        /// <summary>
        /// RefreshProperties.All asks the grid to re-query every property after this one changes.
        /// That matters because the mode decides which fixed-rate field is editable.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDataPointModeName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDataPointModeDescription", typeof(Resources))]
        [Display(Order = 1)]
        [RefreshProperties(RefreshProperties.All)]
        public DataPointMode DataPointMode
        {
            get
            {
                return ViewModel.DataPointMode;
            }
            set
            {
                // The two fixed-rate properties are renotified only when SetPropertyValue returns
                // true. GetPropertyReadOnly unlocks at most one of them to match the mode. For
                // example, switching to FixedFrequency makes FixedFrequencyHertz editable and
                // leaves FixedSampleCount read-only.
                if(SetPropertyValue(this.DataPointMode, value, v => ViewModel.DataPointMode = v, "DataPointMode"))
                {
                    this.NotifyPropertyChanged("FixedFrequencyHertz");
                    this.NotifyPropertyChanged("FixedSampleCount");
                }
            }
        }

        /// <summary>
        /// ReadOnly(false) leaves the static attribute editable. Whether this row is locked is
        /// decided at run time by GetPropertyReadOnly from DataPointMode.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyFixedFrequencyHertzName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyFixedFrequencyHertzDescription", typeof(Resources))]
        [Display(Order = 2)]
        [ReadOnly(false)]
        public double FixedFrequencyHertz
        {
            get
            {
                return ViewModel.FixedFrequencyHertz;
            }
            set
            {
                SetPropertyValue(this.FixedFrequencyHertz, value, v => ViewModel.FixedFrequencyHertz = v, "FixedFrequencyHertz");
            }
        }

        /// <summary>
        /// Like FixedFrequencyHertz, this is only editable while DataPointMode is FixedSampleCount.
        /// The value is still stored on the view model whatever the mode is.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyFixedSampleCountName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyFixedSampleCountDescription", typeof(Resources))]
        [Display(Order = 3)]
        [ReadOnly(false)]
        public int FixedSampleCount
        {
            get
            {
                return ViewModel.FixedSampleCount;
            }
            set
            {
                SetPropertyValue(this.FixedSampleCount, value, v => ViewModel.FixedSampleCount = v, "FixedSampleCount");
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryMap", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyMapDefinitionName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyMapDefinitionDescription", typeof(Resources))]
        [Display(Order = 0)]
        public string MapDefinition
        {
            get
            {
                return ViewModel.MapDefinition;
            }
            set
            {
                // A new definition can change whether IsMapDefinitionValid holds, so the
                // map-category properties after it are renotified. The grid then re-reads their
                // values and lock state. For example, changing "lap.csv" to "lap.3d" unlocks
                // ShowMap and ColorMap, and through them the styling rows.
                if (SetPropertyValue(this.MapDefinition, value, v => ViewModel.MapDefinition = v, "MapDefinition"))
                {
                    this.NotifyPropertyChanged("ShowMap");
                    this.NotifyPropertyChanged("MapColor");
                    this.NotifyPropertyChanged("MapWireframeWidth");
                    this.NotifyPropertyChanged("ColorMap");
                    this.NotifyPropertyChanged("ColoringMode");
                    this.NotifyPropertyChanged("MapOpacity");
                    this.NotifyPropertyChanged("ShowMapPointTooltips");
                }
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryMap", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowMapName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowMapDescription", typeof(Resources))]
        [Display(Order = 1)]
        public bool ShowMap
        {
            get
            {
                return ViewModel.ShowMap;
            }
            set
            {
                // ShowMap feeds the read-only rules for MapWireframeWidth, MapOpacity and
                // ShowMapPointTooltips, so these are renotified along with MapColor after an
                // effective change. Turning ShowMap off while ColorMap is also off locks opacity
                // and point tooltips.
                if (SetPropertyValue(this.ShowMap, value, v => ViewModel.ShowMap = v, "ShowMap"))
                {
                    this.NotifyPropertyChanged("MapColor");
                    this.NotifyPropertyChanged("MapWireframeWidth");
                    this.NotifyPropertyChanged("MapOpacity");
                    this.NotifyPropertyChanged("ShowMapPointTooltips");
                }
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryMap", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyMapColorName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyMapColorDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 2)]
        public Color MapColor
        {
            get
            {
                return ViewModel.MapColor;
            }
            set
            {
                SetPropertyValue(this.MapColor, value, v => ViewModel.MapColor = v, "MapColor");
            }
        }

        /// <summary>
        /// Editable only while the map definition is valid and ShowMap is true. ColorMap alone does
        /// not unlock it.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryMap", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyMapWireframeWidthName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyMapWireframeWidthDescription", typeof(Resources))]
        [Display(Order = 3)]
        public double MapWireframeWidth
        {
            get
            {
                return ViewModel.MapWireframeWidth;
            }
            set
            {
                SetPropertyValue(this.MapWireframeWidth, value, v => ViewModel.MapWireframeWidth = v, "MapWireframeWidth");
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryMap", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyColorMapName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyColorMapDescription", typeof(Resources))]
        [Display(Order = 4)]
        public bool ColorMap
        {
            get
            {
                return ViewModel.ColorMap;
            }
            set
            {
                // ColoringMode needs ColorMap on, while MapOpacity and ShowMapPointTooltips need
                // ShowMap or ColorMap. All three rules read this value, so they are renotified
                // when it changes.
                if (SetPropertyValue(this.ColorMap, value, v => ViewModel.ColorMap = v, "ColorMap"))
                {
                    this.NotifyPropertyChanged("ColoringMode");
                    this.NotifyPropertyChanged("MapOpacity");
                    this.NotifyPropertyChanged("ShowMapPointTooltips");
                }
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryMap", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyColoringModeName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyColoringModeDescription", typeof(Resources))]
        [Display(Order = 5)]
        public ColoringMode ColoringMode
        {
            get
            {
                return ViewModel.ColoringMode;
            }
            set
            {
                SetPropertyValue(this.ColoringMode, value, v => ViewModel.ColoringMode = v, "ColoringMode");
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryMap", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyMapOpacityName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyMapOpacityDescription", typeof(Resources))]
        [Display(Order = 6)]
        public double MapOpacity
        {
            get
            {
                return ViewModel.MapOpacity;
            }
            set
            {
                // Clamps into 0..1 before storing: 1.4 becomes 1.0, -0.2 becomes 0.0, and 0.35 is
                // kept. NaN fails both comparisons and passes through unchanged.
                var c = value > 1.0 ? 1.0 : (value < 0.0 ? 0.0 : value);
                // The clamped value, not the raw input, is what reaches the view model and what
                // SetPropertyValue compares against the current opacity.
                SetPropertyValue(this.MapOpacity, c, v => ViewModel.MapOpacity = v, "MapOpacity");
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryMap", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowMapPointTooltipsName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowMapPointTooltipsDescription", typeof(Resources))]
        [Display(Order = 7)]
        public bool ShowMapPointTooltips
        {
            get
            {
                return ViewModel.ShowMapPointTooltips;
            }
            set
            {
                SetPropertyValue(this.ShowMapPointTooltips, value, v => ViewModel.ShowMapPointTooltips = v, "ShowMapPointTooltips");
            }
        }

        /// <summary>
        /// DataPointSize and the other Data Series properties have no read-only rule, so they fall
        /// through to the base GetPropertyReadOnly.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryDataSeries", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDataPointSizeName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDataPointSizeDescription", typeof(Resources))]
        [Display(Order = 0)]
        public int DataPointSize
        {
            get 
            {
                return ViewModel.DataPointSize; 
            }
            set 
            {
                SetPropertyValue(this.DataPointSize, value, v => ViewModel.DataPointSize = v, "DataPointSize");
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryDataSeries", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowDataPointTooltipsName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowDataPointTooltipsDescription", typeof(Resources))]
        [Display(Order = 1)]
        public bool ShowDataPointTooltips
        {
            get 
            { 
                return ViewModel.ShowDataPointTooltips; 
            }
            set
            {
                SetPropertyValue(this.ShowDataPointTooltips, value, v => ViewModel.ShowDataPointTooltips = v, "ShowDataPointTooltips");
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryDataSeries", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyCursorPointSizeName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyCursorPointSizeDescription", typeof(Resources))]
        [Display(Order = 2)]
        public int CursorPointSize
        {
            get 
            { 
                return ViewModel.CursorPointSize; 
            }
            set
            {
                SetPropertyValue(this.CursorPointSize, value, v => ViewModel.CursorPointSize = v, "CursorPointSize");
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryDataSeries", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyCursorPointColorName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyCursorPointColorDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 3)]
        public Color CursorPointColor
        {
            get
            {
                return ViewModel.CursorPointColor;
            }
            set
            {
                SetPropertyValue(this.CursorPointColor, value, v => ViewModel.CursorPointColor = v, "CursorPointColor");
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyAxisLabelsName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyAxisLabelsDescription", typeof(Resources))]
        [Display(Order = 0)]
        public AxisLabels AxisLabels
        {
            get 
            { 
                return ViewModel.AxisLabels; 
            }
            set
            {
                // AxisFontSize is locked while AxisLabels is None, so it is renotified whenever
                // the label setting actually changes.
                if (SetPropertyValue(this.AxisLabels, value, v => ViewModel.AxisLabels = v, "AxisLabels"))
                {
                    this.NotifyPropertyChanged("AxisFontSize");
                }
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyAxisFontSizeName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyAxisFontSizeDescription", typeof(Resources))]
        [Display(Order = 1)]
        [ReadOnly(false)]
        public int AxisFontSize
        {
            get 
            { 
                return ViewModel.AxisFontSize; 
            }
            set
            {
                SetPropertyValue(this.AxisFontSize, value, v => ViewModel.AxisFontSize = v, "AxisFontSize");
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowMajorGridlinesName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowMajorGridlinesDescription", typeof(Resources))]
        [Display(Order = 2)]
        public bool ShowMajorGridlines
        {
            get 
            { 
                return ViewModel.ShowMajorGridlines; 
            }
            set
            {
                // The follow-up below runs only when the major gridline value actually changed.
                if (SetPropertyValue(this.ShowMajorGridlines, value, v => ViewModel.ShowMajorGridlines = v, "ShowMajorGridlines"))
                {
                    // Turning major gridlines off also forces minor gridlines off through their
                    // own setter, so the view model records false too. Turning major back on
                    // unlocks minor but leaves it false until the user sets it.
                    if (value == false)
                    {
                        this.ShowMinorGridlines = false;
                    }
                    // This notifies in both directions, because GetPropertyReadOnly locks
                    // ShowMinorGridlines whenever major gridlines are off.
                    this.NotifyPropertyChanged("ShowMinorGridlines");
                }
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowMinorGridlinesName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowMinorGridlinesDescription", typeof(Resources))]
        [Display(Order = 3)]
        public bool ShowMinorGridlines
        {
            get 
            { 
                return ViewModel.ShowMinorGridlines; 
            }
            set
            {
                SetPropertyValue(this.ShowMinorGridlines, value, v => ViewModel.ShowMinorGridlines = v, "ShowMinorGridlines");
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowMajorTicksName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowMajorTicksDescription", typeof(Resources))]
        [Display(Order = 4)]
        public bool ShowMajorTicks
        {
            get 
            { 
                return ViewModel.ShowMajorTicks; 
            }
            set
            {
                // This uses the same pattern as the gridlines: switching major ticks off clears
                // minor ticks through their setter, and either change renotifies ShowMinorTicks so
                // its lock state is re-read.
                if (SetPropertyValue(this.ShowMajorTicks, value, v => ViewModel.ShowMajorTicks = v, "ShowMajorTicks"))
                {
                    if (value == false)
                    {
                        this.ShowMinorTicks = false;
                    }
                    this.NotifyPropertyChanged("ShowMinorTicks");
                }
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowMinorTicksName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowMinorTicksDescription", typeof(Resources))]
        [Display(Order = 5)]
        public bool ShowMinorTicks
        {
            get 
            { 
                return ViewModel.ShowMinorTicks; 
            }
            set
            {
                SetPropertyValue(this.ShowMinorTicks, value, v => ViewModel.ShowMinorTicks = v, "ShowMinorTicks");
            }
        }

        /// <summary>
        /// ShowBackgroundBands and the remaining Axes properties are plain pass-throughs with no
        /// dependents and no read-only rule.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowBackgroundBandsName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowBackgroundBandsDescription", typeof(Resources))]
        [Display(Order = 6)]
        public bool ShowBackgroundBands
        {
            get
            {
                return ViewModel.ShowBackgroundBands;
            }
            set
            {
                SetPropertyValue(this.ShowBackgroundBands, value, v => ViewModel.ShowBackgroundBands = v, "ShowBackgroundBands");
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowXyzGizmoName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowXyzGizmoDescription", typeof(Resources))]
        [Display(Order = 7)]
        public bool ShowXyzGizmo
        {
            get 
            { 
                return ViewModel.ShowXyzGizmo; 
            }
            set
            {
                SetPropertyValue(this.ShowXyzGizmo, value, v => ViewModel.ShowXyzGizmo = v, "ShowXyzGizmo");
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyBorderWidthName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyBorderWidthDescription", typeof(Resources))]
        [Display(Order = 8)]
        public int BorderWidth
        {
            get
            {
                return ViewModel.BorderWidth;
            }
            set
            {
                SetPropertyValue(this.BorderWidth, value, v => ViewModel.BorderWidth = v, "BorderWidth");
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyBorderColorName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyBorderColorDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 9)]
        public Color BorderColor
        {
            get
            {
                return ViewModel.BorderColor;
            }
            set
            {
                SetPropertyValue(this.BorderColor, value, v => ViewModel.BorderColor = v, "BorderColor");
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAxes", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyTextColorName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyTextColorDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 10)]
        public Color TextColor
        {
            get
            {
                return ViewModel.TextColor;
            }
            set
            {
                SetPropertyValue(this.TextColor, value, v => ViewModel.TextColor = v, "TextColor");
            }
        }

        /// <summary>
        /// LabelFontSize is the only property in the Label category.
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryLabel", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyLabelFontSizeName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyLabelFontSizeDescription", typeof(Resources))]
        [Display(Order = 0)]
        public int LabelFontSize
        {
            get
            {
                return ViewModel.LabelFontSize; 
            }
            set
            {
                SetPropertyValue(this.LabelFontSize, value, v => ViewModel.LabelFontSize = v, "LabelFontSize");
            }
        }

        /// <summary>
        /// Returns true to lock a row. Each case derives that from the current values of the
        /// properties whose setters renotify it. Any other name falls through to the base rule,
        /// including every property without a dependency here.
        /// </summary>
        public override bool GetPropertyReadOnly(string propertyName)
        {
            switch (propertyName)
            {
                // Exactly one of the two fixed-rate fields is unlocked for the matching mode. Any
                // other mode locks both.
                case "FixedFrequencyHertz":
                    return this.DataPointMode != DataPointMode.FixedFrequency;
                case "FixedSampleCount":
                    return this.DataPointMode != DataPointMode.FixedSampleCount;
                case "AxisFontSize":
                    return this.AxisLabels == AxisLabels.None;
                // ShowMap and ColorMap need only a valid map definition. The styling rows below
                // also need one of them switched on.
                case "ShowMap":
                    return !IsMapDefinitionValid();
                // The wireframe width needs the map drawn, so it is locked when the definition is
                // invalid or ShowMap is false.
                case "MapWireframeWidth":
                    return !IsMapDefinitionValid() || !ShowMap;
                case "ColorMap":
                    return !IsMapDefinitionValid();
                case "ColoringMode":
                    return !IsMapDefinitionValid() || !ColorMap;
                // This stays editable if either map display is on. With a valid definition,
                // ShowMap false and ColorMap true the row is unlocked, and with both false it is
                // locked.
                case "MapOpacity":
                    return !IsMapDefinitionValid() || !(ShowMap || ColorMap);
                case "ShowMapPointTooltips":
                    return !IsMapDefinitionValid() || !(ShowMap || ColorMap);
                // The minor rows mirror their major counterparts, which is why the major setters
                // always renotify them.
                case "ShowMinorGridlines":
                    return !this.ShowMajorGridlines;
                case "ShowMinorTicks":
                    return !this.ShowMajorTicks;
                default:
                    return base.GetPropertyReadOnly(propertyName);
            }
        }

        /// <summary>
        /// Only the file suffix is checked, not whether the file exists or can be read.
        /// </summary>
        bool IsMapDefinitionValid()
        {
            // EndsWith(string) is case-sensitive and uses the current culture, so "track.3d"
            // passes while "track.3D" and "track.3d " do not.
            return MapDefinition.EndsWith(".3d");
        }

        // The order that categories appear in the property grid. Add entries to the 
        // dictionary for any new categories.
        static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>()
        {
            { Properties.Resources.DisplayPropertyCategoryGeneral, 0 },
            { Properties.Resources.DisplayPropertyCategoryData, 1 },
            { Properties.Resources.DisplayPropertyCategoryMap, 2 }
        };
    }
}
