/*
 * Presents one scatterplot parameter's settings in a property grid by passing each value through
 * to its parameter controller. Every controller-backed property reads and writes the controller
 * directly. While the controller is unavailable, each getter returns a fixed fallback and each
 * setter ignores the write. For function parameters, the format string, display limits and warning
 * limits are also pushed into the function definition. Controller change events are routed back
 * through the same public setters so the grid gets notifications. SyncDefaultValues snapshots the
 * controller's values into private fields, and Reset writes them back through the setters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Windows.Media;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Platform.Presentation.Wpf.Converters;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.ParameterProperties;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using ZenteRix.Plugins.Scatterplot.Properties;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot
{
    /// <summary>
    /// The debugger label shows the parameter Name, which comes from the base view model.
    /// </summary>
    [DebuggerDisplay("ScatterplotParameterPropertiesViewModel {Name}")]
    public sealed class ScatterplotParameterPropertiesViewModel : SelectedParameterPropertiesViewModel, IScatterplotParameterPropertiesViewModel
    {
        /// <summary>
        /// Ranks the property-grid categories for OrderedCategorySortComparer: General 0, Limits 1,
        /// Post-processing 2, Details 3. The sampling category used further down is not in this
        /// table.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
            {
                {PresentationResources.PropertyCategoryGeneral, 0},
                {PresentationResources.PropertyCategoryLimits, 1},
                {PresentationResources.PropertyCategoryPostProcessing, 2},
                {PresentationResources.PropertyCategoryDetails, 3},
            };

        /// <summary>
        /// These fields hold a snapshot of the controller's values, filled by SyncDefaultValues and
        /// written back by the Reset helpers. Until SyncDefaultValues has run, they hold the type
        /// defaults (0, false, null).
        /// </summary>
        private double defaultCriticalMaximum;
        private double defaultCriticalMinimum;
        private double defaultDisplayMaximum;
        private double defaultDisplayMinimum;
        private string defaultFormatString;
        private bool defaultInterpolateBetweenSamples;
        private bool defaultIsHidden;
        private SampleMode defaultSampleMode;
        private double defaultSampleValueOffset;
        private bool defaultShowCriticalLimits;
        private bool defaultShowUnits;
        private bool defaultShowWarningLimits;
        private string defaultUnits;
        private double defaultWarningMaximum;
        private double defaultWarningMinimum;

        public ScatterplotParameterPropertiesViewModel(IParameterPropertyService parameterPropertyService, IParameterController parameterController, ISignalBus signalBus, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IFunctionService functionService)
            : base(parameterPropertyService, parameterController, signalBus, dispatcherSchedulerProvider, functionService)
        {
            // The comparer is built once here, and SortComparer has no setter, so the category
            // order is fixed for this instance.
            SortComparer = new OrderedCategorySortComparer(OrderedCategories);
            // Color and Units are seeded from the controller and then kept as local copies updated
            // by HandleColorChanged and HandleUnitsChanged. The other properties instead read the
            // controller on every get.
            Color = parameterController.Color.ToMediaColor();
            Units = parameterController.Units;
            // Subscribing comes last so no handler runs before the fields above are set.
            // OnDisposeManagedResources removes the same handlers.
            SubscribeToEvents();
        }

        /// <summary>
        /// The parameter's colour, kept in step with the controller's.
        /// </summary>
        [Browsable(false)]
        public Color Color { get; set; }

        /// <summary>
        /// The parameter's units, kept in step with the controller's and put back by Reset.
        /// </summary>
        [Browsable(false)]
        public string Units { get; set; }

        /// <summary>
        /// Order 2 within General. The General entries in this class use orders 2 to 4.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryGeneral), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameFormatString), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionFormatString), typeof(PresentationResources))]
        [Display(Order = 2)]
        public string FormatString
        {
            get
            {
                // While the controller is unavailable, the grid shows an empty string and writes
                // are dropped without a notification. The same guard pattern repeats in every
                // controller-backed property below.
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
                // Only a real change reaches the controller and, for a function parameter, the
                // function definition stored under this parameter's Name. The notification
                // afterwards is raised even when the value was unchanged.
                if (ParameterController.FormatString != value)
                {
                    ParameterController.FormatString = value;
                    if (ParameterController.IsFunction)
                    {
                        UpdateFunctionDefinitionFormatString(Name, value);
                    }
                }
                NotifyPropertyChanged(nameof(FormatString));
            }
        }

        /// <summary>
        /// Browsable(false) hides ShowUnits from the grid, but it is still set by
        /// HandleShowUnitsChanged and ResetShowUnits.
        /// </summary>
        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryGeneral), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameShowUnits), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionShowUnits), typeof(PresentationResources))]
        [Browsable(false)]
        [Display(Order = 3)]
        public bool ShowUnits
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    return false;
                }
                return ParameterController.ShowUnits;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }
                // There is no equality check, so the value is written to the controller even when
                // it already matches.
                ParameterController.ShowUnits = value;
                NotifyPropertyChanged(nameof(ShowUnits));
            }
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryGeneral), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameIsHidden), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionIsHidden), typeof(PresentationResources))]
        [Display(Order = 4)]
        public bool IsHidden
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    return false;
                }
                return ParameterController.IsHidden;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }
                // GetPropertyReadOnly makes IsHidden read-only in the grid, so within this class
                // the setter is reached by HandleIsHiddenChanged and ResetIsHidden.
                ParameterController.IsHidden = value;
                NotifyPropertyChanged(nameof(IsHidden));
            }
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameDisplayMaximum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionDisplayMaximum), typeof(PresentationResources))]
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
                // Keeps the display range ordered. A maximum below the current minimum is dropped
                // without a notification. For example, with minimum 10, setting 5 does nothing
                // while 10 or 50 is accepted, so equal bounds are allowed.
                if (value < DisplayMinimum)
                {
                    return;
                }
                // Unchanged values skip the controller write and the function update but still
                // raise the notification below.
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

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameDisplayMinimum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionDisplayMinimum), typeof(PresentationResources))]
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
                // Mirror of the maximum rule: with maximum 100, setting the minimum to 150 is
                // ignored while 100 is accepted. Because each setter checks against the other
                // bound's current value, moving the whole range upward means setting the maximum
                // first, and moving it downward means setting the minimum first.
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
                NotifyPropertyChanged(nameof(DisplayMinimum));
            }
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameCriticalMaximum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionCriticalMaximum), typeof(PresentationResources))]
        [TypeConverter(typeof(TextConversionConverter))]
        [Display(Order = 2)]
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
                // Critical limits are not checked against each other or against the warning
                // limits. Unlike the display and warning limits, they are not copied into a
                // function definition.
                if (!ParameterController.CriticalMaximum.Equals(value))
                {
                    ParameterController.CriticalMaximum = value;
                }
                NotifyPropertyChanged(nameof(CriticalMaximum));
            }
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameCriticalMinimum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionCriticalMinimum), typeof(PresentationResources))]
        [TypeConverter(typeof(TextConversionConverter))]
        [Display(Order = 3)]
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
                // Same pattern as CriticalMaximum: write only on a change, notify every time.
                if (!ParameterController.CriticalMinimum.Equals(value))
                {
                    ParameterController.CriticalMinimum = value;
                }
                NotifyPropertyChanged(nameof(CriticalMinimum));
            }
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameWarningMaximum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionWarningMaximum), typeof(PresentationResources))]
        [Display(Order = 4)]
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
                // Warning limits have no ordering check. A change is also pushed to the function
                // definition when the parameter is a function.
                if (!ParameterController.WarningMaximum.Equals(value))
                {
                    ParameterController.WarningMaximum = value;
                    if (ParameterController.IsFunction)
                    {
                        UpdateFunctionDefinitionWarningMaximum(Name, value);
                    }
                }
                NotifyPropertyChanged(nameof(WarningMaximum));
            }
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameWarningMinimum), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionWarningMinimum), typeof(PresentationResources))]
        [Display(Order = 5)]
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
                    // Same rules as WarningMaximum; the two warning limits can be set in any
                    // order.
                    ParameterController.WarningMinimum = value;
                    if (ParameterController.IsFunction)
                    {
                        UpdateFunctionDefinitionWarningMinimum(Name, value);
                    }
                }
                NotifyPropertyChanged(nameof(WarningMinimum));
            }
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameShowCriticalLimits), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionShowCriticalLimits), typeof(PresentationResources))]
        [Display(Order = 6)]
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
                // Written unconditionally, like the other boolean display switches.
                ParameterController.ShowCriticalLimits = value;
                NotifyPropertyChanged(nameof(ShowCriticalLimits));
            }
        }

        [LocalizedCategory(nameof(PresentationResources.PropertyCategoryLimits), typeof(PresentationResources))]
        [LocalizedDisplayName(nameof(PresentationResources.PropertyNameShowWarningLimits), typeof(PresentationResources))]
        [LocalizedDescription(nameof(PresentationResources.PropertyDescriptionShowWarningLimits), typeof(PresentationResources))]
        [Display(Order = 7)]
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
                ParameterController.ShowWarningLimits = value;
                NotifyPropertyChanged(nameof(ShowWarningLimits));
            }
        }

        /// <summary>
        /// The sampling properties take their category from a literal key in the plugin's own
        /// Resources rather than PresentationResources, and all three are hidden from the grid.
        /// </summary>
        [LocalizedCategory("PropertyCategorySampling", typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.PropertyNameInterpolateBetweenSamples), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.PropertyDescriptionInterpolateBetweenSamples), typeof(Resources))]
        [Browsable(false)]
        public bool InterpolateBetweenSamples
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    return false;
                }
                return ParameterController.InterpolateBetweenSamples;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }
                ParameterController.InterpolateBetweenSamples = value;
                NotifyPropertyChanged(nameof(InterpolateBetweenSamples));
            }
        }

        [LocalizedCategory("PropertyCategorySampling", typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.PropertyNameSampleMode), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.PropertyDescriptionSampleMode), typeof(Resources))]
        [Browsable(false)]
        public SampleMode SampleMode
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    // RawDataSample is the fallback mode while the controller is unavailable.
                    return SampleMode.RawDataSample;
                }
                return ParameterController.SampleMode;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }
                ParameterController.SampleMode = value;
                NotifyPropertyChanged(nameof(SampleMode));
            }
        }

        /// <summary>
        /// Marked read-only as well as hidden, yet the setter below still writes to the controller,
        /// and Reset uses it.
        /// </summary>
        [LocalizedCategory("PropertyCategorySampling", typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.PropertyNameSampleValueOffset), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.PropertyDescriptionSampleValueOffset), typeof(Resources))]
        [ReadOnly(true)]
        [Browsable(false)]
        public double SampleValueOffset
        {
            get
            {
                if (!ParameterController.IsAvailable)
                {
                    return 0;
                }
                return ParameterController.SampleValueOffset;
            }
            set
            {
                if (!ParameterController.IsAvailable)
                {
                    return;
                }
                ParameterController.SampleValueOffset = value;
                NotifyPropertyChanged(nameof(SampleValueOffset));
            }
        }

        /// <summary>
        /// Built in the constructor from OrderedCategories and hidden so the grid does not list it
        /// as a property.
        /// </summary>
        [Browsable(false)] public ISortComparer SortComparer { get; }

        public override bool GetPropertyReadOnly(string propertyName)
        {
            // IsHidden is always read-only in the grid, whatever the base would decide. Every
            // other name is left to the base view model.
            if (propertyName == nameof(IsHidden))
            {
                return true;
            }
            return base.GetPropertyReadOnly(propertyName);
        }

        /// <summary>
        /// The base reset runs first, then each field is restored from the values captured in
        /// SyncDefaultValues. Every restore goes through the public setter, so the setters' guards
        /// and function propagation still apply. That includes the rule that keeps the display
        /// minimum at or below the maximum. The maximum is restored again after the minimum, so it
        /// reaches its default even when the current minimum was above that default.
        /// </summary>
        public override void Reset()
        {
            // The base reset goes first, so for the properties listed below the values restored
            // here are the last ones written.
            base.Reset();
            // Each restore goes through a guarded setter, so while the controller is unavailable
            // nothing below changes except the local Units value.
            ResetCriticalMaximum();
            ResetCriticalMinimum();
            // Worked example: with defaults 0 to 100 and current values 200 to 300, this call is
            // rejected because 100 < 200. The minimum then drops to 0, and the second maximum call
            // sets 100. With current values 0 to 50 and defaults 500 to 600, this call moves the
            // maximum to 600, so a minimum of 500 is then accepted.
            ResetDisplayMaximum();
            ResetDisplayMinimum();
            ResetDisplayMaximum();
            ResetInterpolateBetweenSamples();
            // IsHidden is read-only only in the grid. The setter has no such check, so the default
            // is restored here.
            ResetIsHidden();
            ResetFormatString();
            ResetSampleMode();
            ResetSampleValueOffset();
            ResetShowCriticalLimits();
            ResetShowUnits();
            ResetShowWarningLimits();
            // Units is a plain view-model property, so this restores the local value only and
            // writes nothing to the controller.
            ResetUnits();
            ResetWarningMaximum();
            ResetWarningMinimum();
        }

        protected override void OnDisposeManagedResources()
        {
            // Handlers are removed before the base cleanup, so the controller stops holding
            // delegates to this instance and its events no longer drive this instance's setters.
            UnsubscribeFromEvents();
            base.OnDisposeManagedResources();
        }

        protected override void ParameterControllerModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Every controller property change is re-raised under the same name, so a grid bound
            // to a view-model property of that name refreshes.
            NotifyPropertyChanged(propertyChangedEventArgs.PropertyName);
            // The three sampling names are raised again here, so each gets two notifications per
            // controller change.
            switch (propertyChangedEventArgs.PropertyName)
            {

                // Sampling properties.
                case nameof(InterpolateBetweenSamples):
                    NotifyPropertyChanged(nameof(InterpolateBetweenSamples));
                    break;
                case nameof(SampleMode):
                    NotifyPropertyChanged(nameof(SampleMode));
                    break;
                case nameof(SampleValueOffset):
                    NotifyPropertyChanged(nameof(SampleValueOffset));
                    break;
            }
        }

        protected override void SyncDefaultValues()
        {
            // Values are read straight from the controller rather than through the guarded
            // getters, so the IsAvailable fallbacks do not apply here. Color has no snapshot, so
            // Reset leaves it as it is.
            base.SyncDefaultValues();
            defaultCriticalMaximum = ParameterController.CriticalMaximum;
            defaultCriticalMinimum = ParameterController.CriticalMinimum;
            defaultDisplayMaximum = ParameterController.DisplayMaximum;
            defaultDisplayMinimum = ParameterController.DisplayMinimum;

            defaultInterpolateBetweenSamples = ParameterController.InterpolateBetweenSamples;
            defaultIsHidden = ParameterController.IsHidden;
            defaultFormatString = ParameterController.FormatString;
            defaultSampleMode = ParameterController.SampleMode;
            defaultSampleValueOffset = ParameterController.SampleValueOffset;

            defaultShowCriticalLimits = ParameterController.ShowCriticalLimits;
            defaultShowUnits = ParameterController.ShowUnits;
            defaultShowWarningLimits = ParameterController.ShowWarningLimits;

            // Units is read from the controller here, but ResetUnits restores it only to the local
            // property.
            defaultUnits = ParameterController.Units;
            defaultWarningMaximum = ParameterController.WarningMaximum;
            defaultWarningMinimum = ParameterController.WarningMinimum;
        }

        /// <summary>
        /// Handles twelve controller events. FormatString and the sampling properties have no
        /// handler here; their notifications come only through
        /// ParameterControllerModelPropertyChanged. UnsubscribeFromEvents must list exactly the
        /// same handlers.
        /// </summary>
        private void SubscribeToEvents()
        {
            ParameterController.ColorChanged += HandleColorChanged;
            ParameterController.CriticalMaximumChanged += HandleCriticalMaximumChanged;
            ParameterController.CriticalMinimumChanged += HandleCriticalMinimumChanged;
            ParameterController.DisplayMaximumChanged += HandleDisplayMaximumChanged;
            ParameterController.DisplayMinimumChanged += HandleDisplayMinimumChanged;
            ParameterController.IsHiddenChanged += HandleIsHiddenChanged;
            ParameterController.ShowCriticalLimitsChanged += HandleShowCriticalLimitsChanged;
            ParameterController.ShowUnitsChanged += HandleShowUnitsChanged;
            ParameterController.ShowWarningLimitsChanged += HandleShowWarningLimitsChanged;
            ParameterController.UnitsChanged += HandleUnitsChanged;
            ParameterController.WarningMaximumChanged += HandleWarningMaximumChanged;
            ParameterController.WarningMinimumChanged += HandleWarningMinimumChanged;
        }

        /// <summary>
        /// Removes the same handlers that SubscribeToEvents adds. A handler added there but missing
        /// here would stay attached to the controller after disposal.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            ParameterController.ColorChanged -= HandleColorChanged;
            ParameterController.CriticalMaximumChanged -= HandleCriticalMaximumChanged;
            ParameterController.CriticalMinimumChanged -= HandleCriticalMinimumChanged;
            ParameterController.DisplayMaximumChanged -= HandleDisplayMaximumChanged;
            ParameterController.DisplayMinimumChanged -= HandleDisplayMinimumChanged;
            ParameterController.IsHiddenChanged -= HandleIsHiddenChanged;
            ParameterController.ShowCriticalLimitsChanged -= HandleShowCriticalLimitsChanged;
            ParameterController.ShowUnitsChanged -= HandleShowUnitsChanged;
            ParameterController.ShowWarningLimitsChanged -= HandleShowWarningLimitsChanged;
            ParameterController.UnitsChanged -= HandleUnitsChanged;
            ParameterController.WarningMaximumChanged -= HandleWarningMaximumChanged;
            ParameterController.WarningMinimumChanged -= HandleWarningMinimumChanged;
        }

        private void HandleColorChanged(object sender, ValueChangedEventArgs<AtlasColor> eventArgs)
        {
            // Color is stored in this class, so this handler keeps the local copy in step,
            // converting the AtlasColor to a WPF color.
            Color = eventArgs.NewValue.ToMediaColor();
        }

        private void HandleCriticalMaximumChanged(object sender, ValueChangedEventArgs<double> eventArgs)
        {
            // The getter already reads the controller, so the setter usually finds the value
            // equal, skips the write and only raises the notification.
            CriticalMaximum = eventArgs.NewValue;
        }

        private void HandleCriticalMinimumChanged(object sender, ValueChangedEventArgs<double> eventArgs)
        {
            CriticalMinimum = eventArgs.NewValue;
        }

        private void HandleDisplayMaximumChanged(object sender, ValueChangedEventArgs<double> eventArgs)
        {
            // Goes through the ordering check. If the controller's maximum becomes 5 while its
            // minimum is 10, the setter drops it and raises no notification, though the getter
            // then returns 5.
            DisplayMaximum = eventArgs.NewValue;
        }

        private void HandleDisplayMinimumChanged(object sender, ValueChangedEventArgs<double> eventArgs)
        {
            // The same applies in reverse: a controller minimum above the current maximum raises
            // no notification here.
            DisplayMinimum = eventArgs.NewValue;
        }

        private void HandleIsHiddenChanged(object sender, ValueChangedEventArgs<bool> eventArgs)
        {
            // IsHidden has no equality check, so this writes the same value back to the controller
            // before notifying. The three Show handlers below behave the same way.
            IsHidden = eventArgs.NewValue;
        }

        private void HandleShowCriticalLimitsChanged(object sender, ValueChangedEventArgs<bool> eventArgs)
        {
            ShowCriticalLimits = eventArgs.NewValue;
        }

        private void HandleShowUnitsChanged(object sender, ValueChangedEventArgs<bool> eventArgs)
        {
            ShowUnits = eventArgs.NewValue;
        }

        private void HandleShowWarningLimitsChanged(object sender, ValueChangedEventArgs<bool> eventArgs)
        {
            ShowWarningLimits = eventArgs.NewValue;
        }

        private void HandleUnitsChanged(object sender, ValueChangedEventArgs<string> eventArgs)
        {
            // Keeps the local Units copy in step with the controller.
            Units = eventArgs.NewValue;
        }

        private void HandleWarningMaximumChanged(object sender, ValueChangedEventArgs<double> eventArgs)
        {
            WarningMaximum = eventArgs.NewValue;
        }

        private void HandleWarningMinimumChanged(object sender, ValueChangedEventArgs<double> eventArgs)
        {
            WarningMinimum = eventArgs.NewValue;
        }
        /// <summary>
        /// Each Reset helper assigns one snapshot field through the matching public setter, so the
        /// guards and function propagation apply just as for a user edit.
        /// </summary>
        private void ResetCriticalMaximum()
        {
            CriticalMaximum = defaultCriticalMaximum;
        }

        private void ResetCriticalMinimum()
        {
            CriticalMinimum = defaultCriticalMinimum;
        }

        private void ResetDisplayMaximum()
        {
            // Reset calls this twice, around ResetDisplayMinimum, so the display range can reach
            // its defaults from any starting range.
            DisplayMaximum = defaultDisplayMaximum;
        }

        private void ResetDisplayMinimum()
        {
            DisplayMinimum = defaultDisplayMinimum;
        }

        private void ResetFormatString()
        {
            FormatString = defaultFormatString;
        }

        private void ResetInterpolateBetweenSamples()
        {
            InterpolateBetweenSamples = defaultInterpolateBetweenSamples;
        }

        private void ResetIsHidden()
        {
            IsHidden = defaultIsHidden;
        }

        private void ResetSampleMode()
        {
            SampleMode = defaultSampleMode;
        }

        private void ResetSampleValueOffset()
        {
            // Goes through the setter even though the grid treats this property as read-only.
            SampleValueOffset = defaultSampleValueOffset;
        }

        private void ResetShowCriticalLimits()
        {
            ShowCriticalLimits = defaultShowCriticalLimits;
        }

        private void ResetShowUnits()
        {
            ShowUnits = defaultShowUnits;
        }

        private void ResetShowWarningLimits()
        {
            ShowWarningLimits = defaultShowWarningLimits;
        }

        private void ResetUnits()
        {
            Units = defaultUnits;
        }

        private void ResetWarningMaximum()
        {
            // Warning limits have no ordering check, so restoring the maximum before the minimum
            // cannot reject either value.
            WarningMaximum = defaultWarningMaximum;
        }

        private void ResetWarningMinimum()
        {
            WarningMinimum = defaultWarningMinimum;
        }
    }
}
