/*
 * Property-grid view model for a loadmap parameter. It extends
 * SelectedParameterPropertiesViewModel, hides the inherited filter properties from the grid, and
 * exposes the format string, a units flag and the display limits, all read from and written to
 * ParameterController. Every accessor checks ParameterController.IsAvailable first: getters then
 * fall back to an empty string, false or 0.0, and setters return without notifying. When a changed
 * value is written to a controller that is a function, the matching UpdateFunctionDefinition call
 * also receives the parameter's Name. Grid categories are sorted by a fixed rank through
 * SortComparer.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.ParameterProperties;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;
using ZenteRix.Plugins.LoadmapDisplay.Interfaces;
using ZenteRix.Plugins.Controls.Interfaces;

namespace ZenteRix.Plugins.LoadmapDisplay.Loadmap
{
    internal sealed class LoadmapParameterPropertiesViewModel : SelectedParameterPropertiesViewModel, ILoadmapParameterPropertiesViewModel
    {
        /// <summary>
        /// Ranks the localized category names: General 0, Limits 1, Details 2. The keys are
        /// resource strings, so the lookup uses whatever text the resources return at type
        /// initialisation.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new()
                                                                            {
                                                                                { PresentationResources.PropertyCategoryGeneral, 0 },
                                                                                { PresentationResources.PropertyCategoryLimits, 1 },
                                                                                { PresentationResources.PropertyCategoryDetails, 2 }
                                                                            };

        /// <summary>
        /// Hidden from the grid so that the comparer itself does not appear as a property row.
        /// </summary>
        [Browsable(false)]
        public ISortComparer SortComparer { get; }

        public LoadmapParameterPropertiesViewModel(IParameterPropertyService parameterPropertyService, IParameterController parameterController, ISignalBus signalBus, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IFunctionService functionService)
            : base(parameterPropertyService, parameterController, signalBus, dispatcherSchedulerProvider, functionService)
        {
            // Each instance gets its own comparer, but all of them share the one static rank
            // table.
            SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }

        /// <summary>
        /// Re-declared with new only to attach Browsable(false). The value still comes from the
        /// base class, and this version is read-only.
        /// </summary>
        [Browsable(false)]
        public new double FilterFrequency => base.FilterFrequency;

        [Browsable(false)]
        public new ZenteRix.Api.FilterType FilterType => base.FilterType;

        /// <summary>
        /// Display Order 2 places the format string after the base properties given lower orders
        /// within the General category.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryGeneral), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameFormatString), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionFormatString), typeof(PresentationResources))]
        [Display(Order = 2)]
        public string FormatString
        {
            get
            {
                if (!ParameterController.IsAvailable)
                    return string.Empty;

                return ParameterController.FormatString;
            }

            // The notification is raised even when the value is unchanged, so the grid re-reads
            // it. When the controller is unavailable, nothing is written and nothing is notified.
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                if (ParameterController.FormatString != value)
                {
                    ParameterController.FormatString = value;

                    // The function definition is updated only when the value actually changed, not
                    // on every set.
                    if (ParameterController.IsFunction)
                        UpdateFunctionDefinitionFormatString(Name, value);
                }

                NotifyPropertyChanged(nameof(FormatString));
            }
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryGeneral), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameShowUnits), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionShowUnits), typeof(PresentationResources))]
        [Display(Order = 3)]
        public bool ShowUnits
        {
            get
            {
                if (!ParameterController.IsAvailable)
                    return false;

                return ParameterController.ShowUnits;
            }

            // Unlike the other setters, this one writes to the controller without an equality
            // check and never touches a function definition.
            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                ParameterController.ShowUnits = value;

                NotifyPropertyChanged(nameof(ShowUnits));
            }
        }

        /// <summary>
        /// Order 0 lists the maximum before the minimum (Order 1) inside the Limits category.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameDisplayMaximum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionDisplayMaximum), typeof(PresentationResources))]
        [Display(Order = 0)]
        public double DisplayMaximum
        {
            get
            {
                if (!ParameterController.IsAvailable)
                    return 0.0;

                return ParameterController.DisplayMaximum;
            }

            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                // double.Equals is used rather than !=, so setting NaN over an existing NaN counts
                // as no change. With !=, NaN != NaN is true and would force a write.
                if (!ParameterController.DisplayMaximum.Equals(value))
                {
                    ParameterController.DisplayMaximum = value;

                    // For a function parameter, the new limit is also pushed into the function's
                    // definition, which is keyed by the parameter Name.
                    if (ParameterController.IsFunction)
                        UpdateFunctionDefinitionDisplayMaximum(Name, value);
                }

                NotifyPropertyChanged(nameof(DisplayMaximum));

            }
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameDisplayMinimum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionDisplayMinimum), typeof(PresentationResources))]
        [Display(Order = 1)]
        public double DisplayMinimum
        {
            get
            {
                if (!ParameterController.IsAvailable)
                    return 0.0;

                return ParameterController.DisplayMinimum;
            }

            set
            {
                if (!ParameterController.IsAvailable)
                    return;

                // Same change test as DisplayMaximum: Equals treats NaN as equal to NaN, so that
                // case skips the write and the function update.
                if (!ParameterController.DisplayMinimum.Equals(value))
                {
                    ParameterController.DisplayMinimum = value;

                    if (ParameterController.IsFunction)
                        UpdateFunctionDefinitionDisplayMinimum(Name, value);
                }

                NotifyPropertyChanged(nameof(DisplayMinimum));
            }
        }

    }
}
