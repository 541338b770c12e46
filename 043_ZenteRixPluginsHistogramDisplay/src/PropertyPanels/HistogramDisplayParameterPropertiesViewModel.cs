/*
 * Exposes a selected parameter's format string and display limits to a property grid, reading and
 * writing them through the base class's ParameterController. Every accessor checks IsAvailable
 * first: getters then fall back to an empty string or 0, and setters do nothing. Setters write
 * only on a real change. When the parameter is a function, they also push the new value into its
 * function definition by Name. The two limit setters refuse a value that would put the maximum
 * below the minimum, and a static category ranking sets the order of the grid's categories.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.ParameterProperties;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;

namespace ZenteRix.Plugins.HistogramDisplay.PropertyPanels
{
    internal class HistogramDisplayParameterPropertiesViewModel : SelectedParameterPropertiesViewModel, IConfigurationSortComparer
    {
        /// <summary>
        /// Ranks the grid's categories from General (0) through Details (3). The keys are the
        /// localized category texts from PresentationResources, the same resources the
        /// LocalizedCategory attributes below name.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
                                                                                {
                                                                                    {PresentationResources.PropertyCategoryGeneral, 0},
                                                                                    {PresentationResources.PropertyCategoryLimits, 1},
                                                                                    {PresentationResources.PropertyCategoryPostProcessing, 2},
                                                                                    {PresentationResources.PropertyCategoryDetails, 3}
                                                                                };

        [Browsable(false)]
        public ISortComparer SortComparer { get; }

        public HistogramDisplayParameterPropertiesViewModel(IParameterPropertyService parameterPropertyService, IParameterController parameterController, ISignalBus signalBus, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IFunctionService functionService) : base(parameterPropertyService, parameterController, signalBus, dispatcherSchedulerProvider, functionService)
        {
            // Built once per instance over the shared static map and exposed as SortComparer, so
            // the grid can order categories by their rank.
            SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }

        [LocalizedCategory("PropertyCategoryGeneral", typeof (PresentationResources))]
        [LocalizedDisplayName("PropertyNameFormatString", typeof (PresentationResources))]
        [LocalizedDescription("PropertyDescriptionFormatString", typeof (PresentationResources))]
        [Display(Order = 3)]
        public string FormatString
        {
            get
            {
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

                // Writes only when the text differs, so an unchanged value leaves both the
                // controller and the function definition untouched.
                if (ParameterController.FormatString != value)
                {
                    ParameterController.FormatString = value;

                    // For a function parameter, the format is also stored in its function
                    // definition, keyed by this parameter's Name.
                    if (ParameterController.IsFunction)
                    {
                        UpdateFunctionDefinitionFormatString(Name, value);
                    }
                }

                // Raised after every set that passes the availability check, changed or not, so
                // the grid re-reads the value.
                NotifyPropertyChanged("FormatString");
            }
        }

        [LocalizedCategory("PropertyCategoryLimits", typeof (PresentationResources))]
        [LocalizedDisplayName("PropertyNameDisplayMaximum", typeof (PresentationResources))]
        [LocalizedDescription("PropertyDescriptionDisplayMaximum", typeof (PresentationResources))]
        [Display(Order = 0)]
        public double DisplayMaximum
        {
            get
            {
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

                // Keeps the maximum at or above the minimum. With a minimum of 10, a maximum of 5
                // is dropped and 10 is accepted. Because this returns before
                // NotifyPropertyChanged, a rejected value raises no change event.
                if (value < DisplayMinimum)
                {
                    return;
                }

                // Compared with Equals. An equal value skips the controller write and the function
                // update, but still raises the change event below.
                if (!ParameterController.DisplayMaximum.Equals(value))
                {
                    ParameterController.DisplayMaximum = value;

                    if (ParameterController.IsFunction)
                    {
                        UpdateFunctionDefinitionDisplayMaximum(Name, value);
                    }
                }

                NotifyPropertyChanged("DisplayMaximum");
            }
        }

        [LocalizedCategory("PropertyCategoryLimits", typeof (PresentationResources))]
        [LocalizedDisplayName("PropertyNameDisplayMinimum", typeof (PresentationResources))]
        [LocalizedDescription("PropertyDescriptionDisplayMinimum", typeof (PresentationResources))]
        [Display(Order = 1)]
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

                // Mirror of the maximum check: with a maximum of 100, a minimum of 150 is dropped
                // and 100 is accepted. Together the two setters keep the minimum no greater than
                // the maximum.
                if (value > DisplayMaximum)
                {
                    return;
                }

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
    }
}
