/*
 * Exposes the limit settings of the currently selected parameter as property-grid entries, all in
 * the Limits category and ranked by Display Order 0 to 7. Every getter and setter first checks
 * ParameterController.IsAvailable. With no usable parameter, reads yield 0 or false and writes are
 * dropped without a notification. Setters for numeric limits write to the controller only when the
 * value differs. The display and warning limits are also pushed into the function definition when
 * the parameter is a function. Each accepted set, changed or not, raises a change notification
 * under the property's own name.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Plugins.BlockBarDisplay.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.Converters;
using ZenteRix.Platform.Presentation.Wpf.ParameterProperties;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ZenteRix.Plugins.BlockBarDisplay.ViewModels
{
    internal sealed class BlockBarDisplayParameterPropertiesViewModel : SelectedParameterPropertiesViewModel, IBlockBarDisplayParameterPropertiesViewModel
    {
        /// <summary>
        /// Adds no state of its own and passes all five services to the base class.
        /// ParameterController, Name, NotifyPropertyChanged and the UpdateFunctionDefinition
        /// helpers used below are all inherited from that base.
        /// </summary>
        public BlockBarDisplayParameterPropertiesViewModel(
            IParameterPropertyService parameterPropertyService,
            IParameterController parameterController,
            ISignalBus signalBus,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            IFunctionService functionService)
            : base(parameterPropertyService, parameterController, signalBus, dispatcherSchedulerProvider, functionService)
        {
        }

        #region LIMITS CATEGORY 0

        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameDisplayMaximum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionDisplayMaximum", typeof(PresentationResources))]
        [TypeConverter(typeof(TextConversionConverter))]
        [Display(Order = 0)]
        public double DisplayMaximum
        {
            get
            {
                // When no parameter is available, the grid gets 0 and the controller is not read
                // at all.
                if (!ParameterController.IsAvailable)
                    return 0;

                return ParameterController.DisplayMaximum;
            }
            set
            {
                // Writes made while unavailable are ignored and raise no notification, so the grid
                // keeps showing the 0 from the getter.
                if (!ParameterController.IsAvailable)
                    return;

                // double.Equals is used here, so NaN over a stored NaN counts as unchanged.
                // Setting 100 over a stored 100 likewise skips both the controller write and the
                // function-definition update.
                if (!ParameterController.DisplayMaximum.Equals(value))
                {
                    ParameterController.DisplayMaximum = value;
                    // For a function parameter, the new maximum must also reach the function
                    // definition under this parameter's Name. A plain parameter gets only the
                    // controller write.
                    if (ParameterController.IsFunction)
                    {
                        UpdateFunctionDefinitionDisplayMaximum(Name, value);
                    }
                }
                // Raised even when the value was equal, so the grid re-reads the getter after
                // every edit made while a parameter is available.
                NotifyPropertyChanged("DisplayMaximum");
            }
        }

        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameDisplayMinimum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionDisplayMinimum", typeof(PresentationResources))]
        [TypeConverter(typeof(TextConversionConverter))]
        [Display(Order = 1)]
        public double DisplayMinimum
        {
            get
            {
                if (!ParameterController.IsAvailable)
                    return 0;

                return ParameterController.DisplayMinimum;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                // Uses the same change test and function-definition update as DisplayMaximum,
                // applied to the minimum.
                if (!ParameterController.DisplayMinimum.Equals(value))
                {
                    ParameterController.DisplayMinimum = value;
                    if (ParameterController.IsFunction)
                    {
                        UpdateFunctionDefinitionDisplayMinimum(Name, value);
                    }
                }
                NotifyPropertyChanged("DisplayMinimum");
            }
        }

        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameShowCriticalLimits", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionShowCriticalLimits", typeof(PresentationResources))]
        [Display(Order = 2)]
        public bool ShowCriticalLimits
        {
            get
            {
                // An unavailable parameter reads as false, so the checkbox shows unticked.
                if (!ParameterController.IsAvailable)
                    return false;

                return ParameterController.ShowCriticalLimits;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                // There is no equality check, so every set made while available writes the flag
                // and notifies, even when the flag is unchanged.
                ParameterController.ShowCriticalLimits = value;
                NotifyPropertyChanged("ShowCriticalLimits");
            }
        }

        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameShowWarningLimits", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionShowWarningLimits", typeof(PresentationResources))]
        [Display(Order = 3)]
        public bool ShowWarningLimits
        {
            get
            {
                if (!ParameterController.IsAvailable)
                    return false;

                return ParameterController.ShowWarningLimits;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                // Like ShowCriticalLimits, this writes and notifies on every set while available,
                // with no comparison against the stored flag.
                ParameterController.ShowWarningLimits = value;
                NotifyPropertyChanged("ShowWarningLimits");
            }
        }

        /// <summary>
        /// Unlike the display and warning limits, the two critical limits have no
        /// TextConversionConverter attached.
        /// </summary>
        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameCriticalMaximum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionCriticalMaximum", typeof(PresentationResources))]
        [Display(Order = 4)]
        public double CriticalMaximum
        {
            get
            {
                if (!ParameterController.IsAvailable)
                    return 0;

                return ParameterController.CriticalMaximum;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                // Critical limits are written only to the controller. Unlike the display and
                // warning limits, a function parameter's definition is not updated here.
                if (!ParameterController.CriticalMaximum.Equals(value))
                {
                    ParameterController.CriticalMaximum = value;
                }
                NotifyPropertyChanged("CriticalMaximum");
            }
        }

        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameCriticalMinimum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionCriticalMinimum", typeof(PresentationResources))]
        [Display(Order = 5)]
        public double CriticalMinimum
        {
            get
            {
                if (!ParameterController.IsAvailable)
                    return 0;

                return ParameterController.CriticalMinimum;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                // Uses the same change test as CriticalMaximum: an equal value skips the write,
                // but the notification below still fires.
                if (!ParameterController.CriticalMinimum.Equals(value))
                {
                    ParameterController.CriticalMinimum = value;
                }
                NotifyPropertyChanged("CriticalMinimum");
            }
        }

        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameWarningMaximum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionWarningMaximum", typeof(PresentationResources))]
        [TypeConverter(typeof(TextConversionConverter))]
        [Display(Order = 6)]
        public double WarningMaximum
        {
            get
            {
                if (!ParameterController.IsAvailable)
                    return 0;

                return ParameterController.WarningMaximum;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                // Mirrors DisplayMaximum: an unchanged value skips the write, and a changed one
                // also reaches the function definition when IsFunction is true.
                if (!ParameterController.WarningMaximum.Equals(value))
                {
                    ParameterController.WarningMaximum = value;
                    if (ParameterController.IsFunction)
                    {
                        UpdateFunctionDefinitionWarningMaximum(Name, value);
                    }
                }
                NotifyPropertyChanged("WarningMaximum");
            }
        }

        [LocalizedCategory("PropertyCategoryLimits", typeof(PresentationResources))]
        [LocalizedDisplayName("PropertyNameWarningMinimum", typeof(PresentationResources))]
        [LocalizedDescription("PropertyDescriptionWarningMinimum", typeof(PresentationResources))]
        [TypeConverter(typeof(TextConversionConverter))]
        [Display(Order = 7)]
        public double WarningMinimum
        {
            get
            {
                if (!ParameterController.IsAvailable)
                    return 0;

                return ParameterController.WarningMinimum;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                // Mirrors WarningMaximum for the lower warning bound, including the
                // function-definition update for function parameters.
                if (!ParameterController.WarningMinimum.Equals(value))
                {
                    ParameterController.WarningMinimum = value;
                    if (ParameterController.IsFunction)
                    {
                        UpdateFunctionDefinitionWarningMinimum(Name, value);
                    }
                }
                // Fires whether or not the stored minimum changed, as long as a parameter is
                // available.
                NotifyPropertyChanged("WarningMinimum");
            }
        }

        #endregion // LIMITS
    }
}
