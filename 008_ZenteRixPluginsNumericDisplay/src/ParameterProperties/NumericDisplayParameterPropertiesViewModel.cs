/*
 * Exposes a selected parameter's format string, display limits and alarm limits to a property
 * grid, with categories ordered by rank. Each property reads from and writes to the
 * ParameterController inherited from the base view model. When the controller is not available,
 * getters return an empty string, zero or false, and setters return without raising any
 * notification. For the format string, display limits and warning limits, a changed value on a
 * function parameter is also pushed to the function definition by Name. The critical limits and
 * the show-limit switches change only the controller.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Platform.Presentation.Wpf.ParameterProperties;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ZenteRix.Plugins.NumericDisplay.ParameterProperties
{
    /// <summary>
    /// Combines the base selected-parameter behaviour with the display-specific interface. All
    /// parameter access goes through the inherited ParameterController.
    /// </summary>
    internal sealed class NumericDisplayParameterPropertiesViewModel : SelectedParameterPropertiesViewModel, INumericDisplayParameterPropertiesViewModel
    {
        /// <summary>
        /// All services go straight to the base class; only the sort comparer is built here.
        /// </summary>
        public NumericDisplayParameterPropertiesViewModel(IParameterPropertyService parameterPropertyService, IParameterController parameterController, ISignalBus signalBus, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IFunctionService functionService)
            : base(parameterPropertyService, parameterController, signalBus, dispatcherSchedulerProvider, functionService)
        {
            // OrderedCategories is static, so it is already filled when this constructor runs and
            // the comparer receives the full category rank table.
            SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }

        /// <summary>
        /// Browsable(false) keeps the comparer out of the property grid's list of editable entries.
        /// </summary>
        [Browsable(false)]
        public Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid.ISortComparer SortComparer { get; }

        /// <summary>
        /// Placed in the Appearance category at Order 0. The label and description text come from
        /// PresentationResources keys.
        /// </summary>
        [LocalizedCategory("PropertyCategoryAppearance", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameFormatString", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionFormatString", typeof(PresentationResources))]
#pragma warning disable CA1801 // Remove unused parameter
        [Display(Order = 0)]
        public string FormatString
        {
            // An unavailable controller reads as an empty string, so the grid always receives a
            // value.
            get => ParameterController.IsAvailable ? ParameterController.FormatString : string.Empty;
            set 
            {
                // Edits made while the controller is unavailable are dropped silently, and no
                // change notification is raised.
                if (!ParameterController.IsAvailable)
                    return;
                // The controller and the function definition are written only when the value
                // differs. The notification below still fires for every accepted set, including a
                // set to the unchanged value.
                if (ParameterController.FormatString != value)
                {
                    ParameterController.FormatString = value;
                    // Update the function definition format for the exported documents
                    if (ParameterController.IsFunction)
                        UpdateFunctionDefinitionFormatString(Name, value);
                }
                NotifyPropertyChanged(nameof(FormatString));
            }
        }

        /// <summary>
        /// The display limits take Order 0 and 1 in the Limits category.
        /// </summary>
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameDisplayMaximum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionDisplayMaximum", typeof(PresentationResources))]
        [Display(Order = 0)]
        public double DisplayMaximum
        {
            // Returns 0 when the controller is unavailable, and the grid cannot tell that apart
            // from a real limit of 0.
            get => ParameterController.IsAvailable ? ParameterController.DisplayMaximum : 0;
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                // double.Equals treats NaN as equal to NaN, so setting NaN again does not rewrite
                // the controller, whereas the == operator would report the two values as
                // different.
                if (!ParameterController.DisplayMaximum.Equals(value))
                {
                    ParameterController.DisplayMaximum = value;
                    // Update the function definition display maximum for the exported documents
                    if (ParameterController.IsFunction)
                        UpdateFunctionDefinitionDisplayMaximum(Name, value);
                }
                NotifyPropertyChanged(nameof(DisplayMaximum));
            }
        }

        /// <summary>
        /// Same flow as DisplayMaximum: compare, write, update the function definition for function
        /// parameters, then notify.
        /// </summary>
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameDisplayMinimum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionDisplayMinimum", typeof(PresentationResources))]
        [Display(Order = 1)]
        public double DisplayMinimum
        {
            get => ParameterController.IsAvailable ? ParameterController.DisplayMinimum : 0;
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                if (!ParameterController.DisplayMinimum.Equals(value))
                {
                    ParameterController.DisplayMinimum = value;
                    // Update the function definition display minimum for the exported documents
                    if (ParameterController.IsFunction)
                        UpdateFunctionDefinitionDisplayMinimum(Name, value);
                }
                NotifyPropertyChanged(nameof(DisplayMinimum));
            }
        }

        /// <summary>
        /// The show switches have no equality check, so the value is always written to the
        /// controller and a notification is always raised.
        /// </summary>
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameShowCriticalLimits", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionShowCriticalLimits", typeof(PresentationResources))]
        [Display(Order = 2)]
        public bool ShowCriticalLimits
        {
            get => ParameterController.IsAvailable ? ParameterController.ShowCriticalLimits : false;
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                ParameterController.ShowCriticalLimits = value;
                NotifyPropertyChanged(nameof(ShowCriticalLimits));
            }
        }

        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameShowWarningLimits", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionShowWarningLimits", typeof(PresentationResources))]
        [Display(Order = 3)]
        public bool ShowWarningLimits
        {
            get => ParameterController.IsAvailable ? ParameterController.ShowWarningLimits : false;
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                ParameterController.ShowWarningLimits = value;
                NotifyPropertyChanged(nameof(ShowWarningLimits));
            }
        }

        /// <summary>
        /// Critical limits are written only to the controller; unlike the warning limits, no
        /// function definition is updated for them.
        /// </summary>
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameCriticalMaximum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionCriticalMaximum", typeof(PresentationResources))]
        [Display(Order = 2)]
        public double CriticalMaximum
        {
            get => ParameterController.IsAvailable ? ParameterController.CriticalMaximum : 0;
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                // Example: with CriticalMaximum at 100, setting 100 skips the write and setting
                // 120 performs it, and both sets raise the notification.
                if (!ParameterController.CriticalMaximum.Equals(value))
                    ParameterController.CriticalMaximum = value;
                NotifyPropertyChanged(nameof(CriticalMaximum));
            }
        }

        /// <summary>
        /// Same flow as CriticalMaximum, applied to the lower bound.
        /// </summary>
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameCriticalMinimum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionCriticalMinimum", typeof(PresentationResources))]
        [Display(Order = 3)]    
        public double CriticalMinimum
        {
            get => ParameterController.IsAvailable ? ParameterController.CriticalMinimum : 0;
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                if (!ParameterController.CriticalMinimum.Equals(value))
                    ParameterController.CriticalMinimum = value;
                NotifyPropertyChanged(nameof(CriticalMinimum));
            }
        }

        /// <summary>
        /// Warning limits follow the same flow as the display limits, so a function parameter's
        /// definition receives the new value under Name.
        /// </summary>
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameWarningMaximum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionWarningMaximum", typeof(PresentationResources))]
        [Display(Order = 4)]
        public double WarningMaximum
        {
            get => ParameterController.IsAvailable ? ParameterController.WarningMaximum : 0;
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                if (!ParameterController.WarningMaximum.Equals(value))
                {
                    ParameterController.WarningMaximum = value;
                    // Update the function definition warning maximum for the exported documents
                    if (ParameterController.IsFunction)
                        UpdateFunctionDefinitionWarningMaximum(Name, value);
                }              
                NotifyPropertyChanged(nameof(WarningMaximum));
            }
        }

        /// <summary>
        /// No check here relates this bound to WarningMaximum or to the critical limits; each bound
        /// is set on its own.
        /// </summary>
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameWarningMinimum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionWarningMinimum", typeof(PresentationResources))]
        [Display(Order = 5)]
        public double WarningMinimum
        {
            get => ParameterController.IsAvailable ? ParameterController.WarningMinimum : 0;
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                if (!ParameterController.WarningMinimum.Equals(value))
                {
                    ParameterController.WarningMinimum = value;
                    // Update the function definition warning minimum for the exported documents
                    if (ParameterController.IsFunction)
                        UpdateFunctionDefinitionWarningMinimum(Name, value);
                }
                NotifyPropertyChanged(nameof(WarningMinimum));
            }
        }

        /// <summary>
        /// Ranks categories by their localized names: General 0, Limits 1,
        /// PropertyCategoryPostProcessing 2, Appearance 3 and Details 4. The keys are the resource
        /// strings' text, read when the type is first initialised. If two of those strings had the
        /// same text, the initializer's Add would throw at that point.
        /// </summary>
        static private readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int> {
            { PresentationResources.PropertyCategoryGeneral, 0 },            
            { PresentationResources.PropertyCategoryLimits, 1 },
            { PresentationResources.PropertyCategoryPostProcessing, 2},
            { PresentationResources.PropertyCategoryAppearance, 3},
            { PresentationResources.PropertyCategoryDetails, 4}
        };
    }
}
#pragma warning restore CA1801
