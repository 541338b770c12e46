/*
 * Exposes a summary display parameter's editable properties to a property grid, each one reading
 * from and writing to the IParameterController it is built with. When the controller's IsAvailable
 * is false, every getter returns a fixed fallback and every setter returns at once. The format
 * string and display limits are also pushed to the function definition when the parameter is a
 * function. Shading settings are kept as loose values keyed by property name. Grid categories are
 * ranked through the SortComparer built in the constructor.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;

using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Platform.Presentation.Wpf.Converters;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.ParameterProperties;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using ZenteRix.Plugins.SummaryDisplay.Properties;

namespace ZenteRix.Plugins.SummaryDisplay.ParameterProperties
{
    internal class SummaryDisplayParameterPropertiesViewModel : SelectedParameterPropertiesViewModel,
        ISummaryDisplayParameterPropertiesViewModel
    {
        #region Private Properties
        /// <summary>
        /// Ranks grid categories by their display text; the constructor hands this map to the
        /// OrderedCategorySortComparer. The keys are resource strings, so two resources that
        /// resolve to the same text would make the initializer throw on a duplicate key.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
        {
            { PresentationResources.PropertyCategoryGeneral, 0 },
            { PresentationResources.PropertyCategoryLimits, 1 },
            { PresentationResources.PropertyCategoryPostProcessing, 2 },
            { Resources.ParameterPropertyCategoryShading, 3 },
            { PresentationResources.PropertyCategoryDetails, 4 }
        };
        #endregion

        #region Public Properties
        /// <summary>
        /// The Order value ranks the property within its category; it is not a rank across the
        /// whole grid.
        /// </summary>
        [Display(Order = 2)]
        [LocalizedCategory("PropertyCategoryGeneral", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameFormatString", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionFormatString", typeof(PresentationResources))]
        public string FormatString
        {
            get
            {
                // With no available controller the grid shows an empty format string.
                if (!ParameterController.IsAvailable)
                {
                    return string.Empty;
                }

                return ParameterController.FormatString;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                // The controller and the function definition are only written when the text
                // actually differs.
                if (ParameterController.FormatString != value)
                {
                    ParameterController.FormatString = value;

                    if (ParameterController.IsFunction)
                    {
                        // For a function parameter the new format is also stored on its
                        // definition, found by the parameter's Name, so the setting is not held
                        // only on this controller.
                        UpdateFunctionDefinitionFormatString(Name, value);
                    }
                }

                // Raised even when the value was unchanged, so the grid re-reads the stored value
                // after every edit.
                NotifyPropertyChanged(nameof(FormatString));
            }
        }

        [Display(Order = 0)]
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameDisplayMaximum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionDisplayMaximum", typeof(PresentationResources))]
        public double DisplayMaximum
        {
            get
            {
                // Returns 0 when unavailable; the setter below never relies on this, because it
                // returns first.
                if (!ParameterController.IsAvailable)
                {
                    return 0;
                }

                return ParameterController.DisplayMaximum;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                // A maximum below the current minimum is dropped without a change notification, so
                // the stored maximum stays at or above the minimum. With limits 0 to 10, setting
                // -5 is ignored.
                if (value < DisplayMinimum)
                {
                    return; 
                }

                if (!ParameterController.DisplayMaximum.Equals(value))
                {
                    ParameterController.DisplayMaximum = value;

                    if (ParameterController.IsFunction)
                    {
                        UpdateFunctionDefinitionDisplayMaximum(Name, value);
                    }
                }

                NotifyPropertyChanged(nameof(DisplayMaximum));
            }
        }

        [Display(Order = 1)]
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameDisplayMinimum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionDisplayMinimum", typeof(PresentationResources))]
        public double DisplayMinimum
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    return 0;
                }

                return ParameterController.DisplayMinimum;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                // Mirrors the maximum check. Moving the range from 0..10 to 20..30 therefore needs
                // the maximum set first: setting the minimum to 20 first is refused, because 20 is
                // above 10.
                if (value > DisplayMaximum)
                {
                    return;
                }

                if (!ParameterController.DisplayMinimum.Equals(value))
                {
                    ParameterController.DisplayMinimum = value;

                    if (ParameterController.IsFunction)
                    {
                        // Keeps a function's definition in step with the new lower display limit,
                        // the same way as the maximum.
                        UpdateFunctionDefinitionDisplayMinimum(Name, value);

                    }
                }

                NotifyPropertyChanged(nameof(DisplayMinimum));
            }
        }

        [Display(Order = 2)]
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameCriticalMaximum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionCriticalMaximum", typeof(PresentationResources))]
        [TypeConverter(typeof(TextConversionConverter))]
        public double CriticalMaximum
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    return 0;
                }

                return ParameterController.CriticalMaximum;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                // Unlike the display limits, the critical and warning limits get no ordering check
                // and no function-definition update; only the controller is written.
                if (!ParameterController.CriticalMaximum.Equals(value))
                {
                    ParameterController.CriticalMaximum = value;
                }

                NotifyPropertyChanged(nameof(CriticalMaximum));
            }
        }

        [Display(Order = 3)]
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameCriticalMinimum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionCriticalMinimum", typeof(PresentationResources))]
        [TypeConverter(typeof(TextConversionConverter))]
        public double CriticalMinimum
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    return 0;
                }

                return ParameterController.CriticalMinimum;
            }

            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                if (!ParameterController.CriticalMinimum.Equals(value))
                {
                    // Skips the write when the value is equal, but still notifies below.
                    ParameterController.CriticalMinimum = value;
                }

                NotifyPropertyChanged(nameof(CriticalMinimum));
            }
        }

        [Display(Order = 4)]
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameWarningMaximum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionWarningMaximum", typeof(PresentationResources))]
        [TypeConverter(typeof(TextConversionConverter))]
        public double WarningMaximum
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    return 0;
                }

                return ParameterController.WarningMaximum;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                if (!ParameterController.WarningMaximum.Equals(value))
                {
                    // The warning limits follow the same pattern as the critical ones: write only
                    // on change, then notify either way.
                    ParameterController.WarningMaximum = value;
                }

                NotifyPropertyChanged(nameof(WarningMaximum));
            }
        }

        [Display(Order = 5)]
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameWarningMinimum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionWarningMinimum", typeof(PresentationResources))]
        [TypeConverter(typeof(TextConversionConverter))]
        public double WarningMinimum
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    return 0;
                }

                return ParameterController.WarningMinimum;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                if (!ParameterController.WarningMinimum.Equals(value))
                {
                    ParameterController.WarningMinimum = value;
                }

                NotifyPropertyChanged(nameof(WarningMinimum));
            }
        }

        [Display(Order = 6)]
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameShowCriticalLimits", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionShowCriticalLimits", typeof(PresentationResources))]
        public bool ShowCriticalLimits
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    return false;
                }

                return ParameterController.ShowCriticalLimits;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                // Written without comparing against the current value, unlike the numeric limits.
                ParameterController.ShowCriticalLimits = value;
                NotifyPropertyChanged(nameof(ShowCriticalLimits));
            }
        }

        [Display(Order = 7)]
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameShowWarningLimits", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionShowWarningLimits", typeof(PresentationResources))]
        public bool ShowWarningLimits
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    return false;
                }

                return ParameterController.ShowWarningLimits;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                // As with the critical flag, it is written on every set and then notified.
                ParameterController.ShowWarningLimits = value;
                NotifyPropertyChanged(nameof(ShowWarningLimits));
            }
        }

        [Display(Order = 0)]
        [LocalizedCategory("ParameterPropertyCategoryShading", typeof(Resources))]
        [LocalizedDisplayName("ParameterPropertyShowShadingName", typeof(Resources))]
        [LocalizedDescription("ParameterPropertyShowShadingDescription", typeof(Resources))]
        public bool ShowShading
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    return false;
                }

                // Read through the controller's generic value store. The nameof key is the same
                // text as WellKnownParameterPropertyNames.ShowShading.
                return ParameterController.GetValue<bool>(nameof(ShowShading));
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                // Stored under the same nameof key the getter reads, so the two stay paired.
                ParameterController.SetValue(nameof(ShowShading), value);

                NotifyPropertyChanged(nameof(ShowShading));
            }
        }

        [Display(Order = 1)]
        [LocalizedCategory("ParameterPropertyCategoryShading", typeof(Resources))]
        [LocalizedDisplayName("ParameterPropertyShadingPrimaryColorName", typeof(Resources))]
        [LocalizedDescription("ParameterPropertyShadingPrimaryColourDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        public Color ShadingColorPrimary
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    // ConvertFromString returns object, hence the cast; the default is kept as an
                    // HTML colour string, so it is parsed on each read.
                    return (Color)ColorConverter.ConvertFromString(DefaultParameterPropertyValues.ShadingColourPrimary);
                }

                string colorValue = ParameterController.GetValue<string>(nameof(ShadingColorPrimary));
                // A null or empty stored string falls back to the default colour. The synchroniser
                // normally fills this value in, but the getter does not depend on it.
                if (string.IsNullOrEmpty(colorValue))
                {
                    return (Color)ColorConverter.ConvertFromString(DefaultParameterPropertyValues.ShadingColourPrimary);
                }
                return (Color)ColorConverter.ConvertFromString(colorValue);
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                // Stored as a string rather than a Color, the same form the getter parses back.
                ParameterController.SetValue(nameof(ShadingColorPrimary), value.ConvertToString());
                NotifyPropertyChanged(nameof(ShadingColorPrimary));
            }
        }

        [Display(Order = 2)]
        [LocalizedCategory("ParameterPropertyCategoryShading", typeof(Resources))]
        [LocalizedDisplayName("ParameterPropertyShadingSecondaryColorName", typeof(Resources))]
        [LocalizedDescription("ParameterPropertyShadingSecondaryColourDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        public Color ShadingColorSecondary
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    // Falls back to the secondary default, not the primary one.
                    return (Color)ColorConverter.ConvertFromString(DefaultParameterPropertyValues.ShadingColourSecondary);
                }

                string colorValue = ParameterController.GetValue<string>(nameof(ShadingColorSecondary));
                // Same empty-value fallback as the primary colour, using the secondary default.
                if (string.IsNullOrEmpty(colorValue))
                {
                    return (Color)ColorConverter.ConvertFromString(DefaultParameterPropertyValues.ShadingColourSecondary);
                }
                return (Color)ColorConverter.ConvertFromString(colorValue);
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                // Stored as a string under its own nameof key, so the two colours never share a
                // value.
                ParameterController.SetValue(nameof(ShadingColorSecondary), value.ConvertToString());
                NotifyPropertyChanged(nameof(ShadingColorSecondary));
            }
        }

        [Display(Order = 2)]
        [LocalizedCategory("PropertyCategoryPostProcessing", typeof(PresentationResources))]
        [LocalizedDisplayName("ParameterPropertyWeightedStatisticsName", typeof(Resources))]
        [LocalizedDescription("ParameterPropertyWeightedStatisticsDescription", typeof(Resources))]
        public bool WeightedStatistics
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    // Falls back to true when unavailable, unlike the other boolean properties
                    // here, which fall back to false.
                    return true;
                }

                return ParameterController.WeightedStatistics;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }

                // No equality check; the controller is written and the grid notified on every set.
                ParameterController.WeightedStatistics = value;
                NotifyPropertyChanged(nameof(WeightedStatistics));
            }
        }
        #endregion

        #region Public Methods
        public SummaryDisplayParameterPropertiesViewModel(
            IParameterPropertyService parameterPropertyService,
            IParameterController parameterController,
            ISignalBus signalBus,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            IFunctionService functionService) : base(parameterPropertyService, parameterController, signalBus,
            dispatcherSchedulerProvider, functionService)
        {
            // Built once per view model from the shared static category ranks.
            SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }

        /// <summary>
        /// Hidden from the grid so the comparer is not shown as an editable property.
        /// </summary>
        [Browsable(false)]
        public ISortComparer SortComparer { get; }
        #endregion
    }
}
