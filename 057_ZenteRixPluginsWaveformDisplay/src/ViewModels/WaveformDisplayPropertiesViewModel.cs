/*
 * Exposes the waveform display's settings to a property grid as categorised, localized properties,
 * most of which read from and write through to the wrapped IWaveformDisplayViewModel held in the
 * base class's ViewModel. Setters pass the current value, the new value, an apply action and the
 * property name to the base SetPropertyValue helper. Where one setting decides whether another can
 * be edited, a true result from that helper raises a notification for the dependent property, and
 * GetPropertyReadOnly holds the matching rule. Category order comes from a fixed rank table
 * wrapped in a sort comparer. Circuit names for the drop-down come from the circuit service and
 * are reloaded on its events, and statistics state is kept in step by the
 * display-view-model-changed event, a weak ShowStatistics listener and StatisticsChanged signals
 * from the bus.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.Controls;
using ZenteRix.Plugins.Controls.CommonDisplayProperties;
using ZenteRix.Plugins.WaveformDisplay.Graphics;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using ZenteRix.Plugins.WaveformDisplay.Signals;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    /// <summary>
    /// Property-grid adapter for one waveform display. It holds no copies of the settings: each
    /// getter reads ViewModel again, so the grid always shows the wrapped model's current state.
    /// The only state kept here is the circuit list, the sort comparer and the circuit service
    /// reference.
    /// </summary>
    internal sealed class WaveformDisplayPropertiesViewModel : DisplayPropertiesViewModelBase<IWaveformDisplayViewModel>, IConfigurationSortComparer
    {
        /// <summary>
        /// Maps each localized category title to its rank in the grid and is handed to
        /// OrderedCategorySortComparer in the constructor. The keys are resource strings read once,
        /// when the type is initialised, so a language change after that point does not re-key this
        /// table. All keys must be distinct: two resources resolving to the same text would make
        /// the collection initializer throw ArgumentException during type initialisation.
        /// </summary>
        private readonly static Dictionary<String, Int32> OrderedCategories = new Dictionary<String, Int32>()
        { 
            { Resources.DisplayPropertyCategoryGeneral, 0            },
            { Resources.DisplayPropertyCategoryStatistics, 1 },
            { Resources.DisplayPropertyCategoryLegend, 2 },
            { Resources.DisplayPropertyCategoryWaveformSettings, 3 },
            { Resources.DisplayPropertyCategoryMarkers, 4 },
            { Resources.DisplayPropertyCategoryTimeDelta, 5 },
            { Resources.DisplayPropertyCategoryBackground, 8 },
        };

        /// <summary>
        /// Source of the circuit list. It is kept so the handlers can reload the list and so
        /// OnDisposeManagedResources can detach the events it subscribed in the constructor.
        /// </summary>
        private readonly Circuit.Common.ICircuitService circuitService;

        /// <summary>
        /// Hidden from the grid. It is assigned once in the constructor from OrderedCategories and
        /// has no setter, so the category ranking cannot change for the life of this object.
        /// </summary>
        [Browsable(false)]
        public ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid.ISortComparer SortComparer
        {
            get;
        }

        #region General

        /// <summary>
        /// Sits in the General category at display order 2 and uses the Atlas colour editor in
        /// place of the grid's default editor.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryGeneral), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyBackgroundColourName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyBackgroundColourDescription), typeof(Resources))]
        [Editor(typeof(ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid.AtlasColorPropertyEditor), typeof(ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [Display(Order = 2)]
        public System.Windows.Media.Color BackgroundColor
        {
            // The model stores its own colour type, so the value is converted to a WPF Color each
            // time it is read.
            get
            {
                return ViewModel.BackgroundColor.ToMediaColor();
            }
            // The incoming WPF Color is converted back with ToAtlasColor only inside the apply
            // action, and the comparison uses this getter's converted value. Two colours that
            // convert to the same model colour therefore compare as equal here.
            set
            {
                SetPropertyValue(this.BackgroundColor, value, v => { ViewModel.BackgroundColor = v.ToAtlasColor(); }, nameof(BackgroundColor));
            }
        }

        #endregion General

        #region Statistics

        /// <summary>
        /// Turning this on or off changes both the display model's flag and the flag on the
        /// Statistics object shown just below it.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryStatistics), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyShowStatisticsItemsName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyShowStatisticsItemsDescription), typeof(Resources))]
        [Display(Order = 0)]
        public Boolean ShowStatistics
        {
            get
            {
                return ViewModel.ShowStatistics;
            }
            set
            {
                // The old value passed in is Statistics.ShowStatistics, not this property's
                // getter, so the change check compares against the statistics object's flag, which
                // is kept in step with ViewModel.ShowStatistics here.
                SetPropertyValue(Statistics.ShowStatistics, value, v => { ViewModel.ShowStatistics = v; Statistics.ShowStatistics = v; }, nameof(ShowStatistics));
            }
        }

        /// <summary>
        /// The nested statistics editor appears as a single grid row. GetPropertyCanMakeGlobal
        /// excludes it from being made global.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryStatistics), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyStatisticLevelItemsName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyStatisticLevelItemsDescription), typeof(Resources))]
        [Display(Order = 1)]
        public StatisticsViewModel Statistics
        {
            get
            {
                return ViewModel.Statistics;
            }
            // The object reference is never replaced. The incoming value is merged into the
            // existing statistics object through UpdateStatistics, and because SetPropertyValue is
            // not used here, no change notification is raised by this setter.
            set
            {
                ViewModel.Statistics.UpdateStatistics(value);
            }
        }

        /// <summary>
        /// The choice of what the reference cursor uses is shown alongside the statistics settings,
        /// and changing it affects how the Statistics row is presented.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryStatistics), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyReferenceCursorUsesName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyReferenceCursorUsesDescription), typeof(Resources))]
        [Display(Order = 2)]
        public ReferenceCursorStatisticLevel ReferenceCursorUses
        {
            get
            {
                return ViewModel.ReferenceCursorUses;
            }
            // Only when SetPropertyValue returns true is Statistics re-announced, so the grid
            // reads the statistics row again after the cursor source has changed.
            set
            {
                if (SetPropertyValue(this.ReferenceCursorUses, value, v => { ViewModel.ReferenceCursorUses = v; }, nameof(ReferenceCursorUses)))
                {
                    NotifyPropertyChanged(nameof(Statistics));
                }
            }
        }

        #endregion Statistics

        #region Legend

        /// <summary>
        /// Legend settings from here on are plain pass-throughs to the model with no dependent
        /// properties.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryLegend), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyLegendVisibleName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyLegendVisibleDescription), typeof(Resources))]
        [Display(Order = 0)]
        public Boolean LegendVisible
        {
            get
            {
                return ViewModel.LegendVisible;
            }
            set
            {
                SetPropertyValue(this.LegendVisible, value, v => { ViewModel.LegendVisible = v; }, nameof(LegendVisible));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryLegend), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyLegendPositionName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyLegendPositionDescription), typeof(Resources))]
        [Display(Order = 1)]
        public Dock LegendPosition
        {
            get
            {
                return ViewModel.LegendPosition;
            }
            set
            {
                SetPropertyValue(this.LegendPosition, value, v => { ViewModel.LegendPosition = v; }, nameof(LegendPosition));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryLegend), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyLegendShowUnitsName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyLegendShowUnitsDescription), typeof(Resources))]
        [Display(Order = 2)]
        public Boolean LegendShowUnits
        {
            get
            {
                return ViewModel.LegendShowUnits;
            }
            set
            {
                SetPropertyValue(this.LegendShowUnits, value, v => { ViewModel.LegendShowUnits = v; }, nameof(LegendShowUnits));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryLegend), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyLegendShowWarningIndicatorName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyLegendShowWarningIndicatorDescription), typeof(Resources))]
        [Display(Order = 3)]
        public Boolean LegendShowWarningIndicators
        {
            get
            {
                return ViewModel.LegendShowWarningIndicators;
            }
            set
            {
                SetPropertyValue(this.LegendShowWarningIndicators, value, v => { ViewModel.LegendShowWarningIndicators = v; }, nameof(LegendShowWarningIndicators));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryLegend), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyLegendValueAlignmentName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyLegendValueAlignmentDescription), typeof(Resources))]
        [Display(Order = 4)]
        public AtlasHorizontalAlignment LegendValueAlignment
        {
            get
            {
                return ViewModel.LegendValueAlignment;
            }
            set
            {
                SetPropertyValue(this.LegendValueAlignment, value, v => { ViewModel.LegendValueAlignment = v; }, nameof(LegendValueAlignment));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryLegend), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyLegendShowGridName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyLegendShowGridDescription), typeof(Resources))]
        [Display(Order = 5)]
        public Boolean LegendShowGrid
        {
            get
            {
                return ViewModel.LegendShowGrid;
            }
            set
            {
                SetPropertyValue(this.LegendShowGrid, value, v => { ViewModel.LegendShowGrid = v; }, nameof(LegendShowGrid));
            }
        }

        /// <summary>
        /// No range is enforced on the font size here; any Int32 the editor supplies is passed to
        /// the model.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryLegend), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyLegendFontSizeName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyLegendFontSizeDescription), typeof(Resources))]
        [Display(Order = 6)]
        public Int32 LegendFontSize
        {
            get
            {
                return ViewModel.LegendFontSize;
            }
            set
            {
                SetPropertyValue(this.LegendFontSize, value, v => { ViewModel.LegendFontSize = v; }, nameof(LegendFontSize));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryLegend), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyHeaderVisibleName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyHeaderVisibleDescription), typeof(Resources))]
        [Display(Order = 7)]
        public Boolean HeaderVisible
        {
            get
            {
                return ViewModel.HeaderVisible;
            }
            set
            {
                SetPropertyValue(this.HeaderVisible, value, v => { ViewModel.HeaderVisible = v; }, nameof(HeaderVisible));
            }
        }

        #endregion Legend

        #region Waveform Settings

        /// <summary>
        /// The Waveform Settings group holds most of the editability links between properties:
        /// HighlightMode to HighlightAlpha, GridDisplayMode to AlignGridYScale,
        /// UseGlobalCircuitDefinition to CircuitDefinition, DrawLeftToRight to the two
        /// left-to-right options, and CircuitStripeSource to ShowCircuitStripeLabels.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryWaveformSettings), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyCursorModeName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyCursorModeDescription), typeof(Resources))]
        [Display(Order = 0)]
        public CursorMode CursorMode
        {
            get
            {
                return ViewModel.CursorMode;
            }
            set
            {
                SetPropertyValue(this.CursorMode, value, v => { ViewModel.CursorMode = v; }, nameof(CursorMode));
            }
        }

        /// <summary>
        /// Int16 setting; the value is passed to the model unchanged, with no range check in this
        /// class.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryWaveformSettings), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyCursorMinimumPrecisionName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyCursorMinimumPrecisionDescription), typeof(Resources))]
        [Display(Order = 1)]
        public Int16 CursorMinimumPrecision
        {
            get
            {
                return ViewModel.CursorMinimumPrecision;
            }
            set
            {
                SetPropertyValue(this.CursorMinimumPrecision, value, v => { ViewModel.CursorMinimumPrecision = v; }, nameof(CursorMinimumPrecision));
            }
        }

        /// <summary>
        /// RefreshProperties.All asks the grid to re-read every property after a change, in
        /// addition to the explicit notification for HighlightAlpha below.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryWaveformSettings), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyHighlightModeName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyHighlightModeDescription), typeof(Resources))]
        [Display(Order = 2)]
        [RefreshProperties(RefreshProperties.All)]
        public HighlightMode HighlightMode
        {
            get
            {
                return ViewModel.HighlightMode;
            }
            // HighlightAlpha is editable only while the mode is Highlight (see
            // GetPropertyReadOnly). Notifying it after a real change lets the grid update its
            // read-only state.
            set
            {
                if (SetPropertyValue(this.HighlightMode, value, v => { ViewModel.HighlightMode = v; }, nameof(HighlightMode)))
                {
                    NotifyPropertyChanged(nameof(HighlightAlpha));
                }
            }
        }

        /// <summary>
        /// Read-only unless HighlightMode is Highlight, but the stored value stays as it is while
        /// locked.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryWaveformSettings), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyHighlightAlphaName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyHighlightAlphaDescription), typeof(Resources))]
        [Display(Order = 3)]
        public Int32 HighlightAlpha
        {
            get
            {
                return ViewModel.HighlightAlpha;
            }
            set
            {
                SetPropertyValue(this.HighlightAlpha, value, v => { ViewModel.HighlightAlpha = v; }, nameof(HighlightAlpha));
            }
        }

        /// <summary>
        /// Becomes read-only when GridDisplayMode is Required or Scales.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryWaveformSettings), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyAlignGridYScaleName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyAlignGridYScaleDescription), typeof(Resources))]
        [Display(Order = 4)]
        public Boolean AlignGridYScale
        {
            get
            {
                return ViewModel.AlignGridYScale;
            }
            set
            {
                SetPropertyValue(this.AlignGridYScale, value, v => { ViewModel.AlignGridYScale = v; }, nameof(AlignGridYScale));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryWaveformSettings), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyAllowHistoricReplayName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyAllowHistoricReplayDescription), typeof(Resources))]
        [Display(Order = 5)]
        public Boolean AllowHistoricReplay
        {
            get
            {
                return ViewModel.AllowHistoricReplay;
            }
            set
            {
                SetPropertyValue(this.AllowHistoricReplay, value, v => { ViewModel.AllowHistoricReplay = v; }, nameof(AllowHistoricReplay));
            }
        }

        /// <summary>
        /// Unlike HighlightMode, this property has no RefreshProperties attribute, so the dependent
        /// AlignGridYScale row is refreshed only through the explicit notification in the setter.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryWaveformSettings), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyGridVisibleName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyGridVisibleDescription), typeof(Resources))]
        [Display(Order = 6)]
        public PluginDisplayPropertyOptions.GridDisplayMode GridDisplayMode
        {
            get
            {
                return ViewModel.GridDisplayMode;
            }
            // Notifies AlignGridYScale after a change because its read-only state depends on the
            // grid mode. For example, switching to Scales locks it.
            set
            {
                if (SetPropertyValue(this.GridDisplayMode, value, v => { ViewModel.GridDisplayMode = v; }, nameof(GridDisplayMode)))
                {
                    NotifyPropertyChanged(nameof(AlignGridYScale));
                }
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryWaveformSettings), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyParameterZOrderName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyParameterZOrderDescription), typeof(Resources))]
        [Display(Order = 7)]
        public PluginDisplayPropertyOptions.ParameterZOrder ParameterZOrder
        {
            get
            {
                return ViewModel.ParameterZOrder;
            }
            set
            {
                SetPropertyValue(this.ParameterZOrder, value, v => { ViewModel.ParameterZOrder = v; }, nameof(ParameterZOrder));
            }
        }

        /// <summary>
        /// When true, CircuitDefinition becomes read-only.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryWaveformSettings), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyUseGlobalCircuitDefinitionName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyUseGlobalCircuitDefinitionDescription), typeof(Resources))]
        [Display(Order = 8)]
        public Boolean UseGlobalCircuitDefinition
        {
            get
            {
                return ViewModel.UseGlobalCircuitDefinition;
            }
            // Re-announcing CircuitDefinition after a change lets the grid apply the new read-only
            // state to that row.
            set
            {
                if (SetPropertyValue(this.UseGlobalCircuitDefinition, value, v => { ViewModel.UseGlobalCircuitDefinition = v; }, nameof(UseGlobalCircuitDefinition)))
                {
                    NotifyPropertyChanged(nameof(CircuitDefinition));
                }
            }
        }

        /// <summary>
        /// Edited through a circuit-name editor and type converter. GetPropertyHasStandardValues
        /// returns true for this name, and GetPropertyStandardValues supplies the Circuits list as
        /// its choices.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryWaveformSettings), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyCircuitDefinitionName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyCircuitDefinitionDescription), typeof(Resources))]
        [Editor(typeof(Circuit.Common.CircuitNamePropertyEditor), typeof(ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [TypeConverter(typeof(Circuit.Common.CircuitTypeConverter))]
        [Display(Order = 9)]
        public String CircuitDefinition
        {
            // Returns the model's stored name as it is. The value is not checked against Circuits,
            // so a name no longer in the list is still shown.
            get
            {
                return ViewModel.CircuitDefinition;
            }
            set
            {
                SetPropertyValue(this.CircuitDefinition, value, v => { ViewModel.CircuitDefinition = v; }, nameof(CircuitDefinition));
            }
        }

        /// <summary>
        /// Choice list for CircuitDefinition, hidden as a grid row. The constructor and both
        /// circuit-service handlers replace the whole list by calling GetCircuits again. Assigning
        /// it raises no notification of its own.
        /// </summary>
        [Browsable(false)]
        public IList<CircuitData> Circuits
        {
            get;
            private set;
        }

        /// <summary>
        /// When false, LeftToRightGapPercentage and LeftToRightOverlay are read-only.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryWaveformSettings), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyDrawLeftToRightName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyDrawLeftToRightDescription), typeof(Resources))]
        [Display(Order = 10)]
        public Boolean DrawLeftToRight
        {
            get
            {
                return ViewModel.DrawLeftToRight;
            }
            // Both dependent properties are notified after a real change so their editability
            // follows this flag.
            set
            {
                if (SetPropertyValue(this.DrawLeftToRight, value, v => { ViewModel.DrawLeftToRight = v; }, nameof(DrawLeftToRight)))
                {
                    NotifyPropertyChanged(nameof(LeftToRightGapPercentage));
                    NotifyPropertyChanged(nameof(LeftToRightOverlay));
                }
            }
        }

        /// <summary>
        /// Read-only unless DrawLeftToRight is true. Only values from 0 to 100 inclusive are
        /// accepted.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryWaveformSettings), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyLeftToRightGapPercentageName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyLeftToRightGapPercentageDescription), typeof(Resources))]
        [Display(Order = 11)]
        public Int32 LeftToRightGapPercentage
        {
            get
            {
                return ViewModel.LeftToRightGapPercentage;
            }
            // Values outside 0..100 are dropped without an error or notification. For example, 150
            // or -1 leaves the model unchanged, while 0 and 100 are passed on.
            set
            {
                if (value < 0 || value > 100)
                {
                    return;
                }

                SetPropertyValue(this.LeftToRightGapPercentage, value, v => { ViewModel.LeftToRightGapPercentage = v; }, nameof(LeftToRightGapPercentage));
            }
        }

        /// <summary>
        /// Read-only unless DrawLeftToRight is true.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryWaveformSettings), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyLeftToRightOverlayName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyLeftToRightOverlayDescription), typeof(Resources))]
        [Display(Order = 12)]
        public LeftToRightOverlay LeftToRightOverlay
        {
            get
            {
                return ViewModel.LeftToRightOverlay;
            }
            set
            {
                SetPropertyValue(this.LeftToRightOverlay, value, v => { ViewModel.LeftToRightOverlay = v; }, nameof(LeftToRightOverlay));
            }
        }

        /// <summary>
        /// When set to None, ShowCircuitStripeLabels becomes read-only.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryWaveformSettings), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyCircuitStripeSourceName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyCircuitStripeSourceDescription), typeof(Resources))]
        [Display(Order = 13)]
        public CircuitStripeSource CircuitStripeSource
        {
            get
            {
                return ViewModel.CircuitStripeSource;
            }
            // ShowCircuitStripeLabels is notified after a change so the grid can lock or unlock it
            // as the source moves to or from None.
            set
            {
                if (SetPropertyValue(this.CircuitStripeSource, value, v => { ViewModel.CircuitStripeSource = v; }, nameof(CircuitStripeSource)))
                {
                    NotifyPropertyChanged(nameof(ShowCircuitStripeLabels));
                }
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryWaveformSettings), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyShowCircuitStripeLabelsName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyShowCircuitStripeLabelsDescription), typeof(Resources))]
        [Display(Order = 14)]
        public Boolean ShowCircuitStripeLabels
        {
            get
            {
                return ViewModel.ShowCircuitStripeLabels;
            }
            set
            {
                SetPropertyValue(this.ShowCircuitStripeLabels, value, v => { ViewModel.ShowCircuitStripeLabels = v; }, nameof(ShowCircuitStripeLabels));
            }
        }

        #endregion Waveform Settings

        #region Markers

        /// <summary>
        /// The Markers group settings are independent pass-throughs to the model. None of them
        /// changes the read-only state of another property.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryMarkers), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyShowLapMarkersDisplayName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyShowLapMarkersDescription), typeof(Resources))]
        [Display(Order = 0)]
        public Boolean ShowLapMarkers
        {
            get
            {
                return ViewModel.ShowLapMarkers;
            }
            set
            {
                SetPropertyValue(this.ShowLapMarkers, value, v => { ViewModel.ShowLapMarkers = v; }, nameof(ShowLapMarkers));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryMarkers), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyMaskEventsAllName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyMaskEventsAllDescription), typeof(Resources))]
        [Display(Order = 1)]
        public Boolean MaskEventsAll
        {
            get
            {
                return ViewModel.MaskEventsAll;
            }
            set
            {
                SetPropertyValue(this.MaskEventsAll, value, v => { ViewModel.MaskEventsAll = v; }, nameof(MaskEventsAll));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryMarkers), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyMaskEventsHighName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyMaskEventsHighDescription), typeof(Resources))]
        [Display(Order = 2)]
        public Boolean MaskEventsHigh
        {
            get
            {
                return ViewModel.MaskEventsHigh;
            }
            set
            {
                SetPropertyValue(this.MaskEventsHigh, value, v => { ViewModel.MaskEventsHigh = v; }, nameof(MaskEventsHigh));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryMarkers), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyMaskEventsMediumName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyMaskEventsMediumDescription), typeof(Resources))]
        [Display(Order = 3)]
        public Boolean MaskEventsMedium
        {
            get
            {
                return ViewModel.MaskEventsMedium;
            }
            set
            {
                SetPropertyValue(this.MaskEventsMedium, value, v => { ViewModel.MaskEventsMedium = v; }, nameof(MaskEventsMedium));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryMarkers), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyMaskEventsLowName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyMaskEventsLowDescription), typeof(Resources))]
        [Display(Order = 4)]
        public Boolean MaskEventsLow
        {
            get
            {
                return ViewModel.MaskEventsLow;
            }
            set
            {
                SetPropertyValue(this.MaskEventsLow, value, v => { ViewModel.MaskEventsLow = v; }, nameof(MaskEventsLow));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryMarkers), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyShowEventIndicatorsName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyShowEventIndicatorsDescription), typeof(Resources))]
        [Display(Order = 5)]
        public Boolean ShowEventIndicators
        {
            get
            {
                return ViewModel.ShowEventIndicators;
            }
            set
            {
                SetPropertyValue(this.ShowEventIndicators, value, v => { ViewModel.ShowEventIndicators = v; }, nameof(ShowEventIndicators));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryMarkers), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyShowShowDateMarkersDisplayName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyShowShowDateMarkersDescription), typeof(Resources))]
        [Display(Order = 6)]
        public Boolean ShowDateMarkers
        {
            get
            {
                return ViewModel.ShowDateMarkers;
            }
            set
            {
                SetPropertyValue(this.ShowDateMarkers, value, v => { ViewModel.ShowDateMarkers = v; }, nameof(ShowDateMarkers));
            }
        }

        /// <summary>
        /// The display name and description come from the lap-time resources, while the value is a
        /// Graphics.TimeOption stored on the model.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryMarkers), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyShowLapTimeAsName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyShowLapTimeAsDescription), typeof(Resources))]
        [Display(Order = 7)]
        public Graphics.TimeOption ShowTimeAs
        {
            get
            {
                return ViewModel.ShowTimeAs;
            }
            set
            {
                SetPropertyValue(this.ShowTimeAs, value, v => { ViewModel.ShowTimeAs = v; }, nameof(ShowTimeAs));
            }
        }

        #endregion Markers

        #region Time Delta

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryTimeDelta), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyTimeDiffVisibleName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyTimeDiffVisibleDescription), typeof(Resources))]
        [Display(Order = 0)]
        public Boolean TimeDiffVisible
        {
            get
            {
                return ViewModel.TimeDiffVisible;
            }
            set
            {
                SetPropertyValue(this.TimeDiffVisible, value, v => { ViewModel.TimeDiffVisible = v; }, nameof(TimeDiffVisible));
            }
        }

        /// <summary>
        /// RefreshProperties.All makes the grid re-read all rows after this changes, though this
        /// class defines no read-only rule that depends on it.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryTimeDelta), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyTimeDiffStartName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyTimeDiffStartDescription), typeof(Resources))]
        [RefreshProperties(RefreshProperties.All)]
        [Display(Order = 1)]
        public Models.TimeDelta.TimeDiffStart TimeDiffStart
        {
            get
            {
                return ViewModel.TimeDiffStart;
            }
            set
            {
                SetPropertyValue(this.TimeDiffStart, value, v => { ViewModel.TimeDiffStart = v; }, nameof(TimeDiffStart));
            }
        }

        #endregion Time Delta

        #region Background Image

        /// <summary>
        /// In the Background category the position in the grid is set by the Display Order values
        /// (show 1, path 2, left offset 3, top offset 4), not by the order of declaration in this
        /// file.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryBackground), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyShowBackgroundImageName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyShowBackgroundImageDescription), typeof(Resources))]
        [Display(Order = 1)]
        public Boolean ShowBackgroundImage
        {
            get
            {
                return ViewModel.ShowBackgroundImage;
            }
            set
            {
                SetPropertyValue(this.ShowBackgroundImage, value, v => { ViewModel.ShowBackgroundImage = v; }, nameof(ShowBackgroundImage));
            }
        }

        /// <summary>
        /// Offsets are passed to the model as they are; negative values are not rejected here.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryBackground), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyBackgroundImageOffsetLeftName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyBackgroundImageOffsetLeftDescription), typeof(Resources))]
        [Display(Order = 3)]
        public Int32 BackgroundImageOffsetLeft
        {
            get
            {
                return ViewModel.BackgroundImageOffsetLeft;
            }
            set
            {
                SetPropertyValue(this.BackgroundImageOffsetLeft, value, v => { ViewModel.BackgroundImageOffsetLeft = v; }, nameof(BackgroundImageOffsetLeft));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryBackground), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyBackgroundImageOffsetTopName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyBackgroundImageOffsetTopDescription), typeof(Resources))]
        [Display(Order = 4)]
        public Int32 BackgroundImageOffsetTop
        {
            get
            {
                return ViewModel.BackgroundImageOffsetTop;
            }
            set
            {
                SetPropertyValue(this.BackgroundImageOffsetTop, value, v => { ViewModel.BackgroundImageOffsetTop = v; }, nameof(BackgroundImageOffsetTop));
            }
        }

        /// <summary>
        /// The path string is stored without any check that the file exists.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryBackground), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyBackgroundImagePathName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyBackgroundImagePathDescription), typeof(Resources))]
        [Display(Order = 2)]
        public String BackgroundImagePath
        {
            get
            {
                return ViewModel.BackgroundImagePath;
            }
            set
            {
                SetPropertyValue(this.BackgroundImagePath, value, v => { ViewModel.BackgroundImagePath = v; }, nameof(BackgroundImagePath));
            }
        }

        #endregion Background Image

        /// <summary>
        /// Order matters in the constructor. The sort comparer and the initial circuit list are set
        /// up before any handler can run. DisplayViewModelChanged is subscribed so that the
        /// statistics sync happens whenever the base class attaches a display model.
        /// </summary>
        public WaveformDisplayPropertiesViewModel(IDisplayPropertyService displayPropertyService, IWorkbookService workbookService, ISignalBus signalBus, Circuit.Common.ICircuitService circuitService)
            : base(displayPropertyService, workbookService, signalBus)
        {
            this.SortComparer = new OrderedCategorySortComparer(OrderedCategories);

            this.circuitService = circuitService;
            // Both circuit events keep the drop-down list current. They are detached in
            // OnDisposeManagedResources.
            this.circuitService.CircuitChanged += HandleCircuitChanged;
            this.circuitService.CircuitCollectionChanged += this.HandleCircuitCollectionChanged;
            // Initial load of the drop-down choices. Until a circuit event fires, this is the list
            // GetPropertyStandardValues returns.
            this.Circuits = circuitService.GetCircuits();

            this.DisplayViewModelChanged += HandleDisplayViewModelChanged;

            // The bus subscription is added to the base Disposables, so it is released with them
            // rather than in OnDisposeManagedResources. Each StatisticsChanged payload is filtered
            // in HandleEnabledStatisticsChanged.
            Disposables.AddSubscription(signalBus, (StatisticsChanged payload) => HandleEnabledStatisticsChanged(payload));
        }

        /// <summary>
        /// Statistics is never offered for making global. Every other name is decided by the base
        /// class.
        /// </summary>
        public override Boolean GetPropertyCanMakeGlobal(String propertyName)
        {
            if (propertyName == nameof(Statistics))
            {
                return false;
            }

            return base.GetPropertyCanMakeGlobal(propertyName);
        }

        /// <summary>
        /// Only CircuitDefinition is marked as having a fixed choice list here. All other names
        /// fall through to the base class.
        /// </summary>
        public override bool GetPropertyHasStandardValues(string propertyName)
        {
            if (propertyName == nameof(CircuitDefinition))
            {
                return true;
            }

            return base.GetPropertyHasStandardValues(propertyName);
        }

        /// <summary>
        /// Read-only rules for the dependent settings, each evaluated from the current getters at
        /// the moment the grid asks. Names not listed fall through to the base class.
        /// </summary>
        public override Boolean GetPropertyReadOnly(String propertyName)
        {
            switch (propertyName)
            {
                case nameof(HighlightAlpha):
                    // Locked for every mode except Highlight.
                    return this.HighlightMode != HighlightMode.Highlight;
                case nameof(AlignGridYScale):
                    // Locked in Required and Scales mode. In any other grid mode AlignGridYScale
                    // stays editable.
                    return this.GridDisplayMode == PluginDisplayPropertyOptions.GridDisplayMode.Required
                        || this.GridDisplayMode == PluginDisplayPropertyOptions.GridDisplayMode.Scales;
                // Both left-to-right options share one rule: they can be edited only while
                // DrawLeftToRight is true.
                case nameof(LeftToRightOverlay):
                case nameof(LeftToRightGapPercentage):
                    return !this.DrawLeftToRight;
                case nameof(ShowCircuitStripeLabels):
                    // Labels cannot be edited while there is no stripe source.
                    return this.CircuitStripeSource == CircuitStripeSource.None;
                case nameof(CircuitDefinition):
                    // A circuit name chosen per display is locked while the global circuit
                    // definition is in use.
                    return this.UseGlobalCircuitDefinition;

            }
            return base.GetPropertyReadOnly(propertyName);
        }

        /// <summary>
        /// Returns the current Circuits list as the CircuitDefinition choices, so the drop-down
        /// shows whatever the last GetCircuits call returned.
        /// </summary>
        public override IEnumerable GetPropertyStandardValues(string propertyName)
        {
           
            if (propertyName == nameof(CircuitDefinition))
            {
                return this.Circuits;
            }
            return base.GetPropertyStandardValues(propertyName);
        }

        #region Dispose Managed Resources

        protected override void OnDisposeManagedResources()
        {
            // This handler and the circuit-service events are detached here. The
            // PropertyChangedEventManager handler is left registered; it holds only a
            // weak reference, so it does not keep this object alive.
            this.DisplayViewModelChanged -= HandleDisplayViewModelChanged;
            this.circuitService.CircuitChanged -= HandleCircuitChanged;
            this.circuitService.CircuitCollectionChanged -= this.HandleCircuitCollectionChanged;

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Reloads the choice list when a single circuit changes but, unlike the collection
        /// handler, raises no notification. The drop-down therefore picks up the new list only the
        /// next time the grid asks for standard values.
        /// </summary>
        private void HandleCircuitChanged(object sender, CircuitData e)
        {
            this.Circuits = circuitService.GetCircuits();
        }

        /// <summary>
        /// Reloads the list and re-announces CircuitDefinition so the grid re-reads that row after
        /// circuits are added or removed.
        /// </summary>
        private void HandleCircuitCollectionChanged(object sender, EventArgs e)
        {
            this.Circuits = circuitService.GetCircuits();
            NotifyPropertyChanged(nameof(this.CircuitDefinition));
        }

        #endregion Dispose Managed Resources

        /// <summary>
        /// Runs when the base class attaches a display model. It copies the model's ShowStatistics
        /// flag and its current statistic-level selections into the Statistics object, then
        /// registers a weak listener that reacts only to ShowStatistics changes on that model.
        /// </summary>
        private void HandleDisplayViewModelChanged(object sender, EventArgs e)
        {
            // The copy step is skipped when the model has no statistics object, but the listener
            // is still registered.
            if (Statistics != null)
            {
                Statistics.ShowStatistics = ViewModel.ShowStatistics;
                Statistics.SetStatistics(ViewModel.GetCurrentStatisticLevelOptionSelections(), true, true);
            }
            // PropertyChangedEventManager holds the listener weakly and filters by property name,
            // so only ShowStatistics changes on this ViewModel reach HandleShowStatisticsChanged.
            PropertyChangedEventManager.AddHandler(ViewModel, HandleShowStatisticsChanged, nameof(ViewModel.ShowStatistics));
        }

        /// <summary>
        /// Statistics signals are broadcast on the bus for every display. The reference comparison
        /// with the current ViewModel keeps only this display's payload, and others are ignored.
        /// </summary>
        private void HandleEnabledStatisticsChanged(StatisticsChanged payload)
        {
            if (payload.Data.Sender == ViewModel)
            {
                // Applies the signalled statistics and their enabled state to the Statistics
                // object.
                Statistics.SetStatistics(payload.Data.Statistics, payload.Data.IsEnabled, true);
            }
        }

        /// <summary>
        /// Copies the model's ShowStatistics flag through this class's setter, in the same way as
        /// HandleShowStatisticsChanged.
        /// </summary>
        private void HandleShowStatistics(object sender, PropertyChangedEventArgs e)
        {
            ShowStatistics = ViewModel.ShowStatistics;
        }

        /// <summary>
        /// Called by the weak listener. Assigning through the ShowStatistics setter compares
        /// against Statistics.ShowStatistics and, on a change, writes the flag to both the model
        /// and the Statistics object, so the two flags follow a change made directly on the model.
        /// </summary>
        private void HandleShowStatisticsChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowStatistics = ViewModel.ShowStatistics;
        }
    }
}
