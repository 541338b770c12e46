/*
 * Exposes the scatterplot view model's display settings to a property grid. Each property reads
 * from the wrapped ViewModel, writes to it only when the value differs, and raises change
 * notification. Category, name and description attributes point at resource keys, Display Order
 * ranks properties within a category, and OrderedCategories sets the order of the categories
 * through SortComparer. Some settings depend on others: GetPropertyReadOnly locks the
 * fixed-frequency and fixed-sample fields according to DataPointMode, and the grid size fields
 * according to GridLines and GridSize. The setters that control them therefore re-notify the
 * dependent properties after a change, so the grid refreshes their editable state.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using ZenteRix.Plugins.Scatterplot.Properties;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Grid;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot
{
    internal sealed class ScatterplotDisplayPropertiesViewModel 
                : DisplayPropertiesViewModelBase<IScatterplotViewModel>, 
                  IConfigurationSortComparer,
                  IScatterplotDisplayPropertiesViewModel,
                  IDisplayPropertiesViewModel
    {
        /// <summary>
        /// Gives each category name its rank for OrderedCategorySortComparer, in the order General,
        /// Data, Appearance.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
        {
            {"General", 0},
            {"Data", 1},
            {"Appearance", 2},
        };

        public ScatterplotDisplayPropertiesViewModel(IDisplayPropertyService displayPropertyService,
                                                     IWorkbookService workbookService,
                                                     ISignalBus signalBus)
            : base(displayPropertyService, workbookService, signalBus)
        {
            // Built per instance from the shared static ranking and exposed through SortComparer.
            SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }

        [LocalizedCategory("DisplayPropertyCategoryGeneral", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyBackgroundColourName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyBackgroundColourDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 2)]
        public Color BackgroundColor
        {
            // Converts between the view model's colour type and the WPF Media Color used by the
            // colour editor, in both directions.
            get => ViewModel.BackgroundColor.ToMediaColor();
            // SetPropertyValue receives the current value, the new value, the action that writes
            // it into the view model, and the name to notify.
            set
                => SetPropertyValue(BackgroundColor,
                          value,
                          v => ViewModel.BackgroundColor = v.ToAtlasColor(),
                          nameof(BackgroundColor));
        }

        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyNameDataPointMode", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDescriptionDataPointMode", typeof(Resources))]
        [RefreshProperties(RefreshProperties.All)]
        [Display(Order = 0)]
        public ScatterplotDataPointMode DataPointMode
        {
            get => ViewModel.DataPointMode;
            set
            {
                // The two fixed fields are re-notified only when SetPropertyValue returns true,
                // because GetPropertyReadOnly makes at most one of them editable, depending on
                // DataPointMode.
                if (SetPropertyValue(DataPointMode,
                         value,
                         v => ViewModel.DataPointMode = v,
                         nameof(DataPointMode)))
                {
                    NotifyPropertyChanged(nameof(FixedFrequencyHertz));
                    NotifyPropertyChanged(nameof(FixedSampleCount));
                }
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyNameFixedFrequencyHertz", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDescriptionFixedFrequencyHertz", typeof(Resources))]
        [Display(Order = 1)]
        public double FixedFrequencyHertz
        {
            get => ViewModel.FixedFrequencyHertz;
            set
            {
                // Equality is decided by the Is extension rather than ==; an equal value returns
                // without touching the view model or notifying.
                if (FixedFrequencyHertz.Is(value))
                {
                    return;
                }

                // Writes directly instead of going through SetPropertyValue, and notifies only
                // this property because no other property's state depends on it.
                ViewModel.FixedFrequencyHertz = value;
                NotifyPropertyChanged(nameof(FixedFrequencyHertz));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyNameFixedSampleCount", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDescriptionFixedSampleCount", typeof(Resources))]
        [Display(Order = 2)]
        public int FixedSampleCount
        {
            get => ViewModel.FixedSampleCount;
            set
            {
                // Setting the same count is a no-op, so the view model is written and the grid
                // notified only on a real change.
                if (FixedSampleCount.Equals(value))
                {
                    return;
                }

                ViewModel.FixedSampleCount = value;
                NotifyPropertyChanged(nameof(FixedSampleCount));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyNamePrimaryDrawStyle", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDescriptionPrimaryDrawStyle", typeof(Resources))]
        [Display(Order = 0)]
        public ScatterplotDrawStyle PrimaryDrawStyle
        {
            get => ViewModel.PrimaryDrawStyle;
            set
            {
                if (PrimaryDrawStyle == value)
                {
                    return;
                }

                ViewModel.PrimaryDrawStyle = value;
                NotifyPropertyChanged(nameof(PrimaryDrawStyle));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyUseParameterColors", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDescriptionUseParameterColors", typeof(Resources))]
        [Display(Order = 1)]
        public bool UseParameterColors
        {
            get => ViewModel.UseParameterColors;
            set
            {
                if (UseParameterColors == value)
                {
                    return;
                }

                // No read-only rule depends on this flag, so only this property is notified.
                ViewModel.UseParameterColors = value;
                NotifyPropertyChanged(nameof(UseParameterColors));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyNameCustomGridSize", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDescriptionCustomGridSize", typeof(Resources))]
        [Display(Order = 2)]
        public int CustomGridSize
        {
            // The stored value is kept while the property is read-only; GetPropertyReadOnly only
            // decides whether the grid lets it be edited.
            get => ViewModel.CustomGridSize;
            set
            {
                if (CustomGridSize.Equals(value))
                {
                    return;
                }

                ViewModel.CustomGridSize = value;
                NotifyPropertyChanged(nameof(CustomGridSize));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyNameGridLines", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDescriptionGridLines", typeof(Resources))]
        [RefreshProperties(RefreshProperties.All)]
        [Display(Order = 3)]
        public GridLines GridLines
        {
            get => ViewModel.GridLines;
            set
            {
                // A change to GridLines re-notifies GridSize and CustomGridSize because both
                // become read-only when GridLines is None.
                if (SetPropertyValue(GridLines, value, v => ViewModel.GridLines = v, nameof(GridLines)))
                {
                    NotifyPropertyChanged(nameof(GridSize));
                    NotifyPropertyChanged(nameof(CustomGridSize));
                }
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyNameGridSize", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDescriptionGridSize", typeof(Resources))]
        [RefreshProperties(RefreshProperties.All)]
        [Display(Order = 4)]
        public GridSize GridSize
        {
            get => ViewModel.GridSize;
            set
            {
                // CustomGridSize depends on GridSize as well: it is editable only when GridSize is
                // Custom and GridLines is not None.
                if (SetPropertyValue(GridSize, value, v => ViewModel.GridSize = v, nameof(GridSize)))
                {
                    NotifyPropertyChanged(nameof(CustomGridSize));
                }
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyNameShowBestFitLineFormulas", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDescriptionShowBestFitLineFormulas", typeof(Resources))]
        [Display(Order = 5)]
        public bool ShowBestFitLineFormulas
        {
            get => ViewModel.ShowBestFitLineFormulas;
            set
            { 
                if (ShowBestFitLineFormulas == value)
                {
                    return;
                }

                ViewModel.ShowBestFitLineFormulas = value;
                NotifyPropertyChanged(nameof(ShowBestFitLineFormulas));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyNameShowBestFitLines", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDescriptionShowBestFitLines", typeof(Resources))]
        [Display(Order = 6)]
        public bool ShowBestFitLines
        {
            // ShowBestFitLines and ShowBestFitLineFormulas are set independently here; neither one
            // changes the other or its read-only state.
            get => ViewModel.ShowBestFitLines;
            set
            { 
                if (ShowBestFitLines == value)
                {
                    return;
                }

                ViewModel.ShowBestFitLines = value;
                NotifyPropertyChanged(nameof(ShowBestFitLines));
            }
        }

        /// <summary>
        /// Browsable(false) keeps the comparer itself from appearing as a row in the grid.
        /// </summary>
        [Browsable(false)]
        public ISortComparer SortComparer { get; }

        /// <summary>
        /// Defers to the base class; no property in this class supplies its own standard values.
        /// </summary>
        public override bool GetPropertyHasStandardValues(string propertyName)
            => base.GetPropertyHasStandardValues(propertyName);

        public override bool GetPropertyReadOnly(string propertyName)
        {
            // For example, DataPointMode FixedFrequency makes FixedFrequencyHertz editable and
            // FixedSampleCount read-only. GridLines other than None with GridSize Custom leaves
            // both grid fields editable, while GridLines None makes GridSize and CustomGridSize
            // read-only whatever GridSize is.
            switch (propertyName)
            {
                case nameof(FixedFrequencyHertz):
                    return DataPointMode != ScatterplotDataPointMode.FixedFrequency;

                case nameof(FixedSampleCount):
                    return DataPointMode != ScatterplotDataPointMode.FixedSampleCount;

                case nameof(GridSize):
                    return GridLines == GridLines.None;

                case nameof(CustomGridSize):
                    return GridLines == GridLines.None || GridSize != GridSize.Custom;
            }

            // Any property not named in the switch gets the base class answer.
            return base.GetPropertyReadOnly(propertyName);
        }

        public override IEnumerable GetPropertyStandardValues(string propertyName)
            => base.GetPropertyStandardValues(propertyName);
    }
}
