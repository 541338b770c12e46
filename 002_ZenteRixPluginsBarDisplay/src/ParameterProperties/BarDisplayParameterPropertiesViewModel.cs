/*
 * Exposes a selected parameter's format string, axis interval count and display, critical and
 * warning limits as property-grid entries, reading and writing them through the base class's
 * ParameterController. The constructor installs a comparer that orders categories by the
 * OrderedCategories table, and Display(Order) sets the order within a category. The format string,
 * display limit and warning limit setters write only when the parameter is available and the value
 * differs; for function parameters they also push the value into the function definition through
 * base helpers. The critical limit setters write to the controller only. The axis interval count
 * is stored as a named value and clamped to between 0 and 10.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.ParameterProperties;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace ZenteRix.Plugins.BarDisplay.ParameterProperties
{
    internal sealed class BarDisplayParameterPropertiesViewModel : SelectedParameterPropertiesViewModel, IBarDisplayParameterPropertiesViewModel, IConfigurationSortComparer
    {
        /// <summary>
        /// Ranks categories by their localized text: General first at 0, then Axis, Limits,
        /// Post-processing and Details last at 4.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>()
        {
            { PresentationResources.PropertyCategoryGeneral, 0 },
            { Plugins.BarDisplay.Properties.Resources.ParameterPropertyCategoryAxis, 1 },
            { PresentationResources.PropertyCategoryLimits, 2 },
            { PresentationResources.PropertyCategoryPostProcessing, 3 },
            { PresentationResources.PropertyCategoryDetails, 4}
        };

        /// <summary>
        /// Passes every service to the base class unchanged; the only added work is installing the
        /// category sort comparer.
        /// </summary>
        public BarDisplayParameterPropertiesViewModel(IParameterPropertyService parameterPropertyService, IParameterController parameterController,
                                                            ISignalBus signalBus, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IFunctionService functionService)
            : base(parameterPropertyService, parameterController, signalBus, dispatcherSchedulerProvider, functionService)
        {
            this.SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }

        #region IConfigurationSortComparer
        /// <summary>
        /// Property to allow for sortable properties to alter the order in which they appear.
        /// </summary>
        [Browsable(false)]
        public ISortComparer SortComparer { get; }
        #endregion IConfigurationSortComparer


        #region General Category

        /// <summary>
        /// Shown in the General category at position 4.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryGeneral), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameFormatString), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionFormatString), typeof(PresentationResources))]
        [Display(Order = 4)]
        public string FormatString
        {
            get
            {
                // An unavailable parameter reads as an empty string instead of the controller's
                // format string.
                return this.ParameterController.IsAvailable ? this.ParameterController.FormatString : string.Empty;
            }

            set
            {
                // When the parameter is unavailable the write is dropped and no change
                // notification is raised.
                if (!this.ParameterController.IsAvailable)
                {
                    return;
                }

                // The controller is written only when the text actually differs, which also keeps
                // the function definition from being rewritten with an equal value.
                if (this.ParameterController.FormatString != value)
                {
                    this.ParameterController.FormatString = value;
                    // For a function parameter, the function definition found by this parameter's
                    // Name is updated too, so it stays in step with the edited format.
                    if (this.ParameterController.IsFunction)
                    {
                        this.UpdateFunctionDefinitionFormatString(Name, value);
                    }
                }
                // Raised whenever the parameter is available, even when the value equalled the
                // current one and nothing was written.
                this.NotifyPropertyChanged(nameof(FormatString));
            }
        }
        #endregion General Category

        #region Axis Category

        /// <summary>
        /// Stored as a named value on the parameter, not as a controller property, and set with no
        /// availability check and no change notification.
        /// </summary>
        [LocalizedCategory(nameof(ZenteRix.Plugins.BarDisplay.Properties.Resources.ParameterPropertyCategoryAxis), typeof(Plugins.BarDisplay.Properties.Resources))]
        [LocalizedDisplayName(nameof(ZenteRix.Plugins.BarDisplay.Properties.Resources.ParameterPropertyNumberOfAxisIntervalsName)
                              , typeof(ZenteRix.Plugins.BarDisplay.Properties.Resources))]
        [LocalizedDescription(nameof(ZenteRix.Plugins.BarDisplay.Properties.Resources.ParameterPropertyNumberOfAxisIntervalsDescription)
                              , typeof(ZenteRix.Plugins.BarDisplay.Properties.Resources))]
        public int NumberOfAxisIntervals
        {
            // Reads the value under the NumberOfAxisIntervals key, with 5 as the default argument.
            get { return this.ParameterController.GetValue(WellKnownParameterPropertyNames.NumberOfAxisIntervals, 5); }

            set
            {
                // Clamps into 0 to 10 before storing: -3 is stored as 0, 12 as 10, and 7 stays 7.
                if (value < 0)
                {
                    value = 0;
                }
                else if (value > 10)
                {
                    value = 10;
                }

                this.ParameterController.SetValue(WellKnownParameterPropertyNames.NumberOfAxisIntervals, value);
            }
        }


        #endregion Axis Category

        #region Limits Category
        /// <summary>
        /// First entry in the Limits category, followed by the display minimum, the critical limits
        /// and the warning limits in that order.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameDisplayMaximum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionDisplayMaximum), typeof(PresentationResources))]
        [Display(Order = 0)]
        public double DisplayMaximum
        {
            get
            {
                // An unavailable parameter reads as 0, and the other limit getters follow the same
                // rule.
                return this.ParameterController.IsAvailable ? this.ParameterController.DisplayMaximum : 0;
            }

            set
            {
                if (!this.ParameterController.IsAvailable)
                {
                    return;
                }

                // double.Equals compares exactly and treats NaN as equal to NaN, so setting NaN
                // twice writes only once.
                if (!this.ParameterController.DisplayMaximum.Equals(value))
                {
                    this.ParameterController.DisplayMaximum = value;
                    // Function parameters also get the new display maximum written into the
                    // definition found by Name.
                    if (this.ParameterController.IsFunction)
                    {
                        this.UpdateFunctionDefinitionDisplayMaximum(Name, value);
                    }
                }
                this.NotifyPropertyChanged(nameof(DisplayMaximum));
            }
        }

        /// <summary>
        /// Follows the same pattern as the display maximum, at position 1 in Limits.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameDisplayMinimum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionDisplayMinimum), typeof(PresentationResources))]
        [Display(Order = 1)]
        public double DisplayMinimum
        {
            get
            {
                return this.ParameterController.IsAvailable ? this.ParameterController.DisplayMinimum : 0;
            }

            set
            {
                if (!this.ParameterController.IsAvailable)
                {
                    return;
                }

                if (!this.ParameterController.DisplayMinimum.Equals(value))
                {
                    this.ParameterController.DisplayMinimum = value;
                    if (this.ParameterController.IsFunction)
                    {
                        this.UpdateFunctionDefinitionDisplayMinimum(Name, value);
                    }
                }
                this.NotifyPropertyChanged(nameof(DisplayMinimum));
            }
        }

        /// <summary>
        /// Unlike the display and warning limits, the critical limits update only the controller
        /// and never a function definition.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameCriticalMaximum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionCriticalMaximum), typeof(PresentationResources))]
        [Display(Order = 2)]
        public double CriticalMaximum
        {
            get
            {
                return this.ParameterController.IsAvailable ? this.ParameterController.CriticalMaximum : 0;
            }

            set
            {
                if (!this.ParameterController.IsAvailable)
                {
                    return;
                }

                // Written only when the value differs exactly; the notification below is raised
                // either way.
                if (!this.ParameterController.CriticalMaximum.Equals(value))
                {
                    this.ParameterController.CriticalMaximum = value;
                }
                this.NotifyPropertyChanged(nameof(CriticalMaximum));
            }
        }


        /// <summary>
        /// Position 3 in Limits; it behaves like the critical maximum.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameCriticalMinimum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionCriticalMinimum), typeof(PresentationResources))]
        [Display(Order = 3)]
        public double CriticalMinimum
        {
            get
            {
                return this.ParameterController.IsAvailable ? this.ParameterController.CriticalMinimum : 0;
            }

            set
            {
                if (!this.ParameterController.IsAvailable)
                {
                    return;
                }

                if (!this.ParameterController.CriticalMinimum.Equals(value))
                {
                    this.ParameterController.CriticalMinimum = value;
                }
                this.NotifyPropertyChanged(nameof(CriticalMinimum));
            }
        }

        /// <summary>
        /// Position 4 in Limits; for function parameters it is mirrored into the function
        /// definition as the display limits are.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameWarningMaximum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionWarningMaximum), typeof(PresentationResources))]
        [Display(Order = 4)]
        public double WarningMaximum
        {
            get
            {
                return this.ParameterController.IsAvailable ? this.ParameterController.WarningMaximum : 0;
            }

            set
            {
                if (!this.ParameterController.IsAvailable)
                {
                    return;
                }

                if (!this.ParameterController.WarningMaximum.Equals(value))
                {
                    this.ParameterController.WarningMaximum = value;
                    if (this.ParameterController.IsFunction)
                    {
                        this.UpdateFunctionDefinitionWarningMaximum(Name, value);
                    }
                }
                this.NotifyPropertyChanged(nameof(WarningMaximum));
            }
        }

        /// <summary>
        /// Position 5, the last entry in Limits, with the same write, mirroring and notification
        /// rules as the warning maximum.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameWarningMinimum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionWarningMinimum), typeof(PresentationResources))]
        [Display(Order = 5)]
        public double WarningMinimum
        {
            get
            {
                return this.ParameterController.IsAvailable ? this.ParameterController.WarningMinimum : 0;
            }

            set
            {
                if (!this.ParameterController.IsAvailable)
                {
                    return;
                }

                if (!this.ParameterController.WarningMinimum.Equals(value))
                {
                    this.ParameterController.WarningMinimum = value;
                    if (this.ParameterController.IsFunction)
                    {
                        this.UpdateFunctionDefinitionWarningMinimum(Name, value);
                    }
                }
                this.NotifyPropertyChanged(nameof(WarningMinimum));
            }
        }

        #endregion Limits Category
    }
}
