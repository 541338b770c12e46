/*
 * A property-grid view model for a parameter on the circuit display. It reads and writes the
 * format string, unit display and display limits through the inherited ParameterController, and
 * every accessor first checks IsAvailable. When the parameter is a function, a changed format
 * string or limit is also pushed into the function definition under this parameter's Name. Color,
 * the filter settings and the comparer carry Browsable(false), so the grid hides them. The visible
 * properties are grouped by LocalizedCategory and ordered within a group by Display(Order).
 */
namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Drawing;
    using ZenteRix.Api;
    using ZenteRix.Api.Core.Signals;
    using ZenteRix.Api.Data.Functions;
    using ZenteRix.Api.Data.Parameters;
    using ZenteRix.Api.Presentation;
    using ZenteRix.Api.Presentation.ParameterProperties;
    using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
    using ZenteRix.Platform.Presentation.Wpf.ParameterProperties;
    using ZenteRix.Platform.Presentation.Wpf.Properties;
    using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;

    /// <summary>
    /// Defines the <see cref="CircuitParameterPropertiesViewModel" /> <see cref="SelectedParameterPropertiesViewModel" />.
    /// </summary>
    internal sealed class CircuitParameterPropertiesViewModel : SelectedParameterPropertiesViewModel, IConfigurationSortComparer
    {
        #region Private Fields

        /// <summary>
        /// Defines the OrderedCategories.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
        {
            { PresentationResources.PropertyCategoryGeneral, 0 },
            { PresentationResources.PropertyCategoryLimits, 1 },
            { PresentationResources.PropertyCategoryDetails, 2 },
        };

        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a new instance of the <see cref="CircuitParameterPropertiesViewModel"/> class.
        /// </summary>
        /// <param name="parameterPropertyService">The parameterPropertyService<see cref="IParameterPropertyService"/>.</param>
        /// <param name="parameterController">The parameterController<see cref="IParameterController"/>.</param>
        /// <param name="signalBus">The signalBus<see cref="ISignalBus"/>.</param>
        /// <param name="dispatcherSchedulerProvider">The dispatcherSchedulerProvider<see cref="IDispatcherSchedulerProvider"/>.</param>
        /// <param name="functionService">The functionService<see cref="IFunctionService"/>.</param>
        public CircuitParameterPropertiesViewModel(
            IParameterPropertyService parameterPropertyService,
            IParameterController parameterController,
            ISignalBus signalBus,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            IFunctionService functionService)
            : base(parameterPropertyService, parameterController, signalBus, dispatcherSchedulerProvider, functionService)
        {
            // The comparer is built from the static map that ranks General 0, Limits 1 and Details
            // 2. Because the map is static, every instance passes the same dictionary.
            this.SortComparer = new OrderedCategorySortComparer(CircuitParameterPropertiesViewModel.OrderedCategories);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        [Browsable(false)]
        public Color Color
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the FilterFrequency.
        /// </summary>
        [Browsable(false)]
        public double FilterFrequency
        {
            // Returns the inherited value unchanged. This member hides the base one only so it can
            // carry Browsable(false) and stay out of the grid.
            get { return base.FilterFrequency; }
        }

        /// <summary>
        /// Gets the FilterType.
        /// </summary>
        [Browsable(false)]
        public FilterType FilterType
        {
            // Like FilterFrequency, this passes the base value through so the Browsable(false)
            // attribute can apply to it.
            get { return base.FilterType; }
        }

        /// <summary>
        /// Gets the SortComparer.
        /// </summary>
        [Browsable(false)]
        public ISortComparer SortComparer { get; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the FormatString.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryGeneral), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameFormatString), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionFormatString), typeof(PresentationResources))]
        [Display(Order = 2)]
        public string FormatString
        {
            get
            {
                // With no available controller the getter returns an empty string and never reads
                // the controller.
                if (!base.ParameterController.IsAvailable)
                {
                    return string.Empty;
                }

                return base.ParameterController.FormatString;
            }

            set
            {
                if (!base.ParameterController.IsAvailable)
                {
                    return;
                }

                // Comparing first means the function definition is only rewritten when the text
                // really changes.
                if (base.ParameterController.FormatString != value)
                {
                    base.ParameterController.FormatString = value;

                    // Notify FunctionService if it is a function
                    if (base.ParameterController.IsFunction)
                    {
                        // A function's format string is also stored in its function definition,
                        // keyed by this parameter's Name, so both places stay in step.
                        this.UpdateFunctionDefinitionFormatString(this.Name, value);
                    }
                }

                // The notification is raised whenever the controller is available, even if the
                // value was unchanged.
                this.NotifyPropertyChanged(nameof(this.FormatString));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ShowUnits.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryGeneral), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameShowUnits), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionShowUnits), typeof(PresentationResources))]
        [Display(Order = 3)]
        public bool ShowUnits
        {
            get
            {
                // An unavailable controller reads as false, so the grid shows units as off.
                if (!base.ParameterController.IsAvailable)
                {
                    return false;
                }

                return base.ParameterController.ShowUnits;
            }

            set
            {
                if (!base.ParameterController.IsAvailable)
                {
                    return;
                }

                // Unlike the other settings, this write has no equality check and no
                // function-definition update.
                base.ParameterController.ShowUnits = value;
                this.NotifyPropertyChanged(nameof(this.ShowUnits));
            }
        }

        /// <summary>
        /// Gets or sets the DisplayMaximum.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameDisplayMaximum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionDisplayMaximum), typeof(PresentationResources))]
        [Display(Order = 0)]
        public double DisplayMaximum
        {
            get
            {
                if (!base.ParameterController.IsAvailable)
                {
                    // An unavailable controller reads as 0 for both limits. The setters' range
                    // checks then compare against 0, but they still return before writing
                    // anything.
                    return 0;
                }

                return base.ParameterController.DisplayMaximum;
            }

            set
            {
                // This check runs before the availability check and uses the current minimum. For
                // example, with a minimum of 10, setting 5 returns at once with no write and no
                // notification. Setting 10 is accepted, because equal limits are allowed.
                if (value < this.DisplayMinimum)
                {
                    return;
                }

                if (!base.ParameterController.IsAvailable)
                {
                    return;
                }

                // double.Equals treats NaN as equal to NaN, so assigning NaN again counts as no
                // change. The == operator would treat it as a change.
                if (!base.ParameterController.DisplayMaximum.Equals(value))
                {
                    base.ParameterController.DisplayMaximum = value;

                    // Notify FunctionService if it is a function
                    if (base.ParameterController.IsFunction)
                    {
                        // The new maximum is copied into the function definition only for function
                        // parameters and only on a real change.
                        this.UpdateFunctionDefinitionDisplayMaximum(this.Name, value);
                    }
                }

                // As with FormatString, a rejected value raises no notification, but an unchanged
                // value that passes the checks does.
                this.NotifyPropertyChanged(nameof(this.DisplayMaximum));
            }
        }

        /// <summary>
        /// Gets or sets the DisplayMinimum.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameDisplayMinimum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionDisplayMinimum), typeof(PresentationResources))]
        [Display(Order = 1)]
        public double DisplayMinimum
        {
            get
            {
                if (!base.ParameterController.IsAvailable)
                {
                    return 0;
                }

                return base.ParameterController.DisplayMinimum;
            }

            set
            {
                // This mirrors the maximum check. With a maximum of 100, setting 150 is ignored
                // and setting 100 is accepted. Because each check reads the other limit's current
                // value, raising both limits past the old maximum requires setting the maximum
                // first.
                if (value > this.DisplayMaximum)
                {
                    return;
                }

                if (!base.ParameterController.IsAvailable)
                {
                    return;
                }

                // The same NaN-aware comparison as in DisplayMaximum keeps redundant writes from
                // reaching the function definition.
                if (!base.ParameterController.DisplayMinimum.Equals(value))
                {
                    base.ParameterController.DisplayMinimum = value;

                    // Notify FunctionService if it is a function
                    if (base.ParameterController.IsFunction)
                    {
                        // The minimum is mirrored into the function definition under Name,
                        // matching how the maximum is handled.
                        this.UpdateFunctionDefinitionDisplayMinimum(this.Name, value);
                    }
                }

                this.NotifyPropertyChanged(nameof(this.DisplayMinimum));
            }
        }
        #endregion
    }
}
