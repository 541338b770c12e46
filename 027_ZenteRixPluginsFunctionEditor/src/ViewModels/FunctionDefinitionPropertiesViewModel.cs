using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Input;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Signal;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels
{
    /// <summary>
    /// This is the View Model for the tool window that displays data model properties.
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    internal sealed class FunctionDefinitionPropertiesViewModel : FunctionEditorToolWindowViewModel, IFunctionDefinitionPropertiesViewModel
    {
        #region Fields

        /// <summary>
        /// Category rank for the property grid: lower numbers sort first, so General comes before
        /// Function properties. Categories missing from this table are ranked by the comparer.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
            {
                { Properties.Resources.PropertyCategoryGeneralProperties, 0 },
                { Properties.Resources.PropertyCategoryFunctionProperties, 1 },
            };
        private readonly IFunctionEditorController functionEditorController;
        private readonly ISignalBus signalBus;
        private IFunctionDefinitionController functionDefinitionController;
        private IFunctionOutputParameterDefinition outputParameterDefinition;
        private IFunctionDefinitionController outputParameterOwner;

        #endregion

        #region Constructor

        public FunctionDefinitionPropertiesViewModel(IFunctionEditorController functionEditorController, ISignalBus signalBus)
        {
            // The tool window settings are applied before any subscription, so setting them cannot
            // race with controller events.
            ApplyWiewDetailsAndLayout();

            this.functionEditorController = functionEditorController;
            this.signalBus = signalBus;
            // The command is always enabled, even when no function is selected. In that case
            // RemoveFunction sends a signal that carries a null controller.
            RemoveFunctionCommand = new DelegateCommand(RemoveFunction, () => true);
            // The type-level PropertySorter converter, together with this comparer and the
            // Display(Order) attributes, decides the grid order: first by category, then by Order
            // within a category.
            SortComparer = new OrderedCategorySortComparer(OrderedCategories);
            SubscribeToEvents();
            SubscribeToSignals();
        }

        #endregion

        #region Properties

        /// <summary>
        /// This property indicates whether or not to calculate over 
        /// the session. Returns false if there is no data model 
        /// controller in the function definition properties view model
        /// </summary>
        [LocalizedCategory("PropertyCategoryFunctionProperties", typeof(Properties.Resources))]
        [LocalizedDisplayName("PropertyNameCalculateOverWholeSession", typeof(Properties.Resources))]
        [LocalizedDescription("PropertyDescriptionCalculateOverWholeSession", typeof(Properties.Resources))]
        [Display(Order = 3)]
        public bool CalculateOverWholeSession
        {
            get
            {
                // With no function selected, each function property falls back to a fixed default:
                // false here, 10 for the frequency, Realtime, Metrics, and true for joining gaps.
                // Writes are ignored until a controller is set.
                return FunctionDefinitionController?.CalculateOverWholeSession ?? false;
            }
            set
            {
                if (FunctionDefinitionController == null)
                {
                    return;
                }
                FunctionDefinitionController.CalculateOverWholeSession = value;
            }
        }

        /// <summary>
        /// This property tells how many times per second to 
        /// calculate the function. Returns the default value if 
        /// there is no data model controller in the function 
        /// definition properties view model
        /// </summary>
        [LocalizedCategory("PropertyCategoryFunctionProperties", typeof(Properties.Resources))]
        [LocalizedDisplayName("PropertyNameCalculationFrequency", typeof(Properties.Resources))]
        [LocalizedDescription("PropertyDescriptionCalculationFrequency", typeof(Properties.Resources))]
        [Display(Order = 2)]
        public double CalculationFrequency
        {
            get
            {
                return FunctionDefinitionController?.CalculationFrequency ?? 10d;
            }
            set
            {
                if (FunctionDefinitionController == null)
                {
                    return;
                }
                FunctionDefinitionController.CalculationFrequency = value;
            }
        }

        /// <summary>
        /// This property tells the how function calculates.  Returns the 
        /// default value if there is no data model controller in the function 
        /// definition properties view model
        /// </summary>
        [LocalizedCategory("PropertyCategoryFunctionProperties", typeof(Properties.Resources))]
        [LocalizedDisplayName("PropertyNameCalculationMode", typeof(Properties.Resources))]
        [LocalizedDescription("PropertyDescriptionCalculationMode", typeof(Properties.Resources))]
        [Display(Order = 1)]
        public CalculationMode CalculationMode
        {
            get
            {
                return FunctionDefinitionController?.CalculationMode ?? CalculationMode.Realtime;
            }
            set
            {
                if (FunctionDefinitionController == null)
                {
                    return;
                }
                FunctionDefinitionController.CalculationMode = value;
            }
        }

        /// <summary>
        /// This is the function definition controller associated with this view
        /// model.  This can be null.
        /// </summary>
        private IFunctionDefinitionController FunctionDefinitionController
        {
            get
            {
                return functionDefinitionController;
            }
            set
            {
                // The same-instance check prevents a second PropertyChanged subscription on the
                // same controller. Without it, every change would be forwarded twice.
                if (functionDefinitionController == value)
                {
                    return;
                }
                if (functionDefinitionController != null)
                {
                    // The handler is detached from the old controller before the field is
                    // replaced. A controller that is no longer selected then cannot push its
                    // changes into this view.
                    FunctionDefinitionController.PropertyChanged -= HandleFunctionDefinitionControllerPropertyChanged;
                }
                functionDefinitionController = value;
                if (functionDefinitionController != null)
                {
                    FunctionDefinitionController.PropertyChanged += HandleFunctionDefinitionControllerPropertyChanged;
                }
                // All function properties and IsContentVisible are re-raised, because every getter
                // depends on which controller is current, including the defaults used when it is
                // null.
                RefreshFunctionDefinitionParameters();
                NotifyPropertyChanged("IsContentVisible");
            }
        }

        /// <summary>
        /// This property tells the model to read from audio data or 
        /// sample values.  Returns the default value if there 
        /// is no data model controller in the function definition 
        /// properties view model
        /// </summary>
        [LocalizedCategory("PropertyCategoryFunctionProperties", typeof(Properties.Resources))]
        [LocalizedDisplayName("PropertyNameFunctionMode", typeof(Properties.Resources))]
        [LocalizedDescription("PropertyDescriptionFunctionMode", typeof(Properties.Resources))]
        [Display(Order = 0)]
        public FunctionMode FunctionMode
        {
            get
            {
                return FunctionDefinitionController?.FunctionMode ?? FunctionMode.Metrics;
            }
            set
            {
                if (FunctionDefinitionController == null)
                {
                    return;
                }
                FunctionDefinitionController.FunctionMode = value;
            }
        }

        /// <summary>
        /// This property indicates whether to interpolate between the function samples.
        /// Returns false if there is no data model controller in the function 
        /// definition properties view model
        /// </summary>
        [LocalizedCategory("PropertyCategoryFunctionProperties", typeof(Properties.Resources))]
        [LocalizedDisplayName("PropertyNameInterpolateBetweenSamples", typeof(Properties.Resources))]
        [LocalizedDescription("PropertyDescriptionInterpolateBetweenSamples", typeof(Properties.Resources))]
        [Display(Order = 4)]
        public bool InterpolateBetweenSamples
        {
            get
            {
                return FunctionDefinitionController?.InterpolateBetweenSamples ?? false;
            }
            set
            {
                if (FunctionDefinitionController == null)
                {
                    return;
                }
                FunctionDefinitionController.InterpolateBetweenSamples = value;
            }
        }

        /// <summary>
        /// This property tells whether or not the view should show data
        /// </summary>
        [Browsable(false)]
        public bool IsContentVisible
        {
            get
            {
                return FunctionDefinitionController != null;
            }
        }

        /// <summary>
        /// This property tells whether or not the function 
        /// should join gaps around NULL data.  Returns the default value if 
        /// there is no data model controller in the function 
        /// definition properties view model
        /// </summary>
        [LocalizedCategory("PropertyCategoryFunctionProperties", typeof(Properties.Resources))]
        [LocalizedDisplayName("PropertyNameJoinGapsAroundNull", typeof(Properties.Resources))]
        [LocalizedDescription("PropertyDescriptionJoinGapsAroundNull", typeof(Properties.Resources))]
        [Display(Order = 5)]
        public bool JoinGapsAroundNull
        {
            get
            {
                return FunctionDefinitionController?.JoinGapsAroundNull ?? true;
            }
            set
            {
                if (FunctionDefinitionController == null)
                {
                    return;
                }
                FunctionDefinitionController.JoinGapsAroundNull = value;
            }
        }

        /// <summary>
        /// This property is an optional description about this output setup (null or empty if not present).
        /// </summary>
        [LocalizedCategory("PropertyCategoryGeneralProperties", typeof(Properties.Resources))]
        [LocalizedDisplayName("PropertyNameDescription", typeof(Properties.Resources))]
        [LocalizedDescription("PropertyDescriptionDescription", typeof(Properties.Resources))]
        [Display(Order = 1)]
        public string OutputParameterDescription
        {
            get
            {
                // The output parameter is tracked apart from the function controller. It is set
                // only by the OpenOutputParameterDefinitionProperties signal and is kept when the
                // selected function changes.
                return outputParameterDefinition?.Description ?? string.Empty;
            }
            set
            {
                if (outputParameterDefinition == null || outputParameterDefinition.Description == value)
                {
                    return;
                }
                outputParameterDefinition.Description = value;
                // This marks the function that was selected when the output parameter was opened
                // as changed.
                MarkOutputParameterOwnerDirty();
                NotifyPropertyChanged("OutputParameterDescription");
            }
        }

        /// <summary>
        /// This property is an optional format override for output strings (null or empty if not present).
        /// </summary>
        [LocalizedCategory("PropertyCategoryGeneralProperties", typeof(Properties.Resources))]
        [LocalizedDisplayName("PropertyNameFormat", typeof(Properties.Resources))]
        [LocalizedDescription("PropertyDescriptionFormat", typeof(Properties.Resources))]
        [TypeConverter(typeof(TypeConverters.FormatTypeConverter))]
        [Display(Order = 3)]
        public string OutputParameterFormat
        {
            get
            {
                return outputParameterDefinition?.FormatOverride ?? string.Empty;
            }
            set
            {
                if (outputParameterDefinition == null || outputParameterDefinition.FormatOverride == value)
                {
                    return;
                }
                outputParameterDefinition.FormatOverride = value;
                MarkOutputParameterOwnerDirty();
                NotifyPropertyChanged("OutputParameterFormat");
            }
        }

        /// <summary>
        /// This property returns the key used to identify this parameter in the annotation store.
        /// </summary>
        [LocalizedCategory("PropertyCategoryGeneralProperties", typeof(Properties.Resources))]
        [LocalizedDisplayName("PropertyNameIdentifier", typeof(Properties.Resources))]
        [LocalizedDescription("PropertyDescriptionIdentifier", typeof(Properties.Resources))]
        [Display(Order = 2)]
        public string OutputParameterIdentifier
        {
            get
            {
                return outputParameterDefinition?.Identifier ?? string.Empty;
            }
        }

        /// <summary>
        /// This property is an optional maximum value (null or empty if not present).
        /// </summary>
        [LocalizedCategory("PropertyCategoryGeneralProperties", typeof(Properties.Resources))]
        [LocalizedDisplayName("PropertyNameMaximumValue", typeof(Properties.Resources))]
        [LocalizedDescription("PropertyDescriptionMaximumValue", typeof(Properties.Resources))]
        [Display(Order = 5)]
        public string OutputParameterMaximumValue
        {
            get
            {
                return outputParameterDefinition?.MaximumValue ?? string.Empty;
            }
            set
            {
                if (outputParameterDefinition == null || outputParameterDefinition.MaximumValue == value)
                {
                    return;
                }
                outputParameterDefinition.MaximumValue = value;
                MarkOutputParameterOwnerDirty();
                NotifyPropertyChanged("OutputParameterMaximumValue");
            }
        }

        /// <summary>
        /// This property is an optional minimum value (null or empty if not present).
        /// </summary>
        [LocalizedCategory("PropertyCategoryGeneralProperties", typeof(Properties.Resources))]
        [LocalizedDisplayName("PropertyNameMinimumValue", typeof(Properties.Resources))]
        [LocalizedDescription("PropertyDescriptionMinimumValue", typeof(Properties.Resources))]
        [Display(Order = 6)]
        public string OutputParameterMinimumValue
        {
            get
            {
                return outputParameterDefinition?.MinimumValue ?? string.Empty;
            }
            set
            {
                if (outputParameterDefinition == null || outputParameterDefinition.MinimumValue == value)
                {
                    return;
                }
                outputParameterDefinition.MinimumValue = value;
                MarkOutputParameterOwnerDirty();
                NotifyPropertyChanged("OutputParameterMinimumValue");
            }
        }

        /// <summary>
        /// This property is the name of the parameter.
        /// </summary>
        [LocalizedCategory("PropertyCategoryGeneralProperties", typeof(Properties.Resources))]
        [LocalizedDisplayName("PropertyNameName", typeof(Properties.Resources))]
        [LocalizedDescription("PropertyDescriptionName", typeof(Properties.Resources))]
        [Display(Order = 0)]
        public string OutputParameterName
        {
            get
            {
                return outputParameterDefinition?.Name ?? string.Empty;
            }
            set
            {
                if (this.outputParameterDefinition == null || this.outputParameterDefinition.Name == value)
                {
                    return;
                }
                this.outputParameterDefinition.Name = value;
                MarkOutputParameterOwnerDirty();
                NotifyPropertyChanged("OutputParameterName");
                // Identifier is re-raised together with Name because the displayed identifier can
                // change when the name changes.
                NotifyPropertyChanged("OutputParameterIdentifier");
            }
        }

        /// <summary>
        /// This property is an optional units string (null or empty if not present).
        /// </summary>
        [LocalizedCategory("PropertyCategoryGeneralProperties", typeof(Properties.Resources))]
        [LocalizedDisplayName("PropertyNameUnits", typeof(Properties.Resources))]
        [LocalizedDescription("PropertyDescriptionUnits", typeof(Properties.Resources))]
        [Display(Order = 4)]
        public string OutputParameterUnits
        {
            get
            {
                return outputParameterDefinition?.Units ?? string.Empty;
            }
            set
            {
                if (outputParameterDefinition == null || outputParameterDefinition.Units == value)
                {
                    return;
                }
                outputParameterDefinition.Units = value;
                MarkOutputParameterOwnerDirty();
                NotifyPropertyChanged("OutputParameterUnits");
            }
        }

        /// <summary>
        /// This is the command that will delete the function.
        /// </summary>
        [Browsable(false)]
        public ICommand RemoveFunctionCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// A sorting comparer.
        /// </summary>
        [Browsable(false)]
        public ISortComparer SortComparer
        {
            get;
            private set;
        }

        /// <summary>
        /// This property indicate whether or not to write to the annotation store.
        /// Returns false if there is no data model controller in the function 
        /// definition properties view model
        /// </summary>
        [LocalizedCategory("PropertyCategoryFunctionProperties", typeof(Properties.Resources))]
        [LocalizedDisplayName("PropertyNameStoreInSession", typeof(Properties.Resources))]
        [LocalizedDescription("PropertyDescriptionStoreInSession", typeof(Properties.Resources))]
        [Display(Order = 6)]
        public bool StoreInSession
        {
            get
            {
                return FunctionDefinitionController?.StoreInSession ?? false;
            }
            set
            {
                if (FunctionDefinitionController == null)
                {
                    return;
                }
                FunctionDefinitionController.StoreInSession = value;
            }
        }

        #endregion

        #region Tool Window Properties

        /// <summary>
        /// Hides the default dock location from the property grid.
        /// </summary>
        [Browsable(false)]
        public new ActiproSoftware.Windows.Controls.Side DefaultDock
        {
            get
            {
                return base.DefaultDock;
            }
            set
            {
                base.DefaultDock = value;
            }
        }

        /// <summary>
        /// Hides the dock group from the property grid.
        /// </summary>
        [Browsable(false)]
        public new string DockGroup
        {
            get
            {
                return base.DockGroup;
            }
            set
            {
                base.DockGroup = value;
            }
        }

        /// <summary>
        /// Hides the initial auto hide setting from the property grid.
        /// </summary>
        [Browsable(false)]
        public new bool IsInitiallyAutoHidden
        {
            get
            {
                return base.IsInitiallyAutoHidden;
            }
            set
            {
                base.IsInitiallyAutoHidden = value;
            }
        }

        /// <summary>
        /// Hides the tool window identity from the property grid.
        /// </summary>
        [Browsable(false)]
        public new string Identity
        {
            get
            {
                return base.Identity;
            }
            set
            {
                base.Identity = value;
            }
        }

        /// <summary>
        /// Hides the tool window title from the property grid.
        /// </summary>
        [Browsable(false)]
        public new string Title
        {
            get
            {
                return base.Title;
            }
            set
            {
                base.Title = value;
            }
        }

        #endregion

        #region Methods

        protected override void OnDisposeManagedResources()
        {
            base.OnDisposeManagedResources();
            UnsubscribeFromEvents();
            // Setting the controller to null detaches the PropertyChanged handler from the last
            // selected controller. It also raises a final round of change notifications.
            FunctionDefinitionController = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes values that are specific to this view model
        /// </summary>
        private void ApplyWiewDetailsAndLayout()
        {
            Title = Properties.Resources.FunctionDefinitionPropertiesTitle;
            Identity = Properties.Resources.FunctionDefinitionPropertiesWindowIdentity;
            DefaultDock = ActiproSoftware.Windows.Controls.Side.Left;
            DockGroup = Properties.Resources.DockGroupFunctions;
            IsInitiallyAutoHidden = true;
        }

        /// <summary>
        /// Handles the PropertyChanged event of the functionDefinitionController control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void HandleFunctionDefinitionControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only controller properties that this view shows are forwarded. The controller's Name
            // maps to OutputParameterName, and all other names are ignored.
            switch (e.PropertyName)
            {
                case "CalculateOverWholeSession":
                    NotifyPropertyChanged("CalculateOverWholeSession");
                    break;
                case "CalculationFrequency":
                    NotifyPropertyChanged("CalculationFrequency");
                    break;
                case "CalculationMode":
                    NotifyPropertyChanged("CalculationMode");
                    break;
                case "FunctionMode":
                    NotifyPropertyChanged("FunctionMode");
                    break;
                case "InterpolateBetweenSamples":
                    NotifyPropertyChanged("InterpolateBetweenSamples");
                    break;
                case "JoinGapsAroundNull":
                    NotifyPropertyChanged("JoinGapsAroundNull");
                    break;
                case "StoreInSession":
                    NotifyPropertyChanged("StoreInSession");
                    break;
                case "Name":
                    NotifyPropertyChanged("OutputParameterName");
                    break;
            }
        }

        /// <summary>
        /// Handles the FunctionsRefreshed event of the functionEditorController control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HandleFunctionsRefreshed(object sender, EventArgs e)
        {
            RefreshFunctionDefinitionParameters();
            // A refresh re-reads both groups, since the function and the output parameter objects
            // may both have changed.
            RefreshOutputParameterParameters();
        }

        /// <summary>
        /// Handles the OpenOutputParameterDefinitionProperties signal.
        /// </summary>
        /// <param name="payload">The signal holding the output parameter definition to show.</param>
        private void HandleOpenOutputParameterDefinitionProperties(OpenOutputParameterDefinitionProperties payload)
        {
            // The payload object is kept by reference, so edits made through the setters change it
            // directly.
            outputParameterDefinition = payload.Data;
            outputParameterOwner = FunctionDefinitionController;
            RefreshOutputParameterParameters();
        }

        /// <summary>
        /// Marks the function that owns the open output parameter as changed.
        /// </summary>
        private void MarkOutputParameterOwnerDirty()
        {
            if (outputParameterOwner != null)
            {
                outputParameterOwner.IsDirty = true;
            }
        }

        /// <summary>
        /// Handles the SelectedFunctionChanged event of the functionEditorController control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ZenteRix.Plugins.FunctionEditor.Interfaces.SelectedFunctionDefinitionChangedEventArgs"/> instance containing the event data.</param>
        private void HandleSelectedFunctionChanged(object sender, SelectedFunctionDefinitionChangedEventArgs e)
        {
            FunctionDefinitionController = e.NewValue;
        }

        /// <summary>
        /// Refreshes parameters from the selected function.
        /// </summary>
        private void RefreshFunctionDefinitionParameters()
        {
            NotifyPropertyChanged("CalculateOverWholeSession");
            NotifyPropertyChanged("CalculationFrequency");
            NotifyPropertyChanged("CalculationMode");
            NotifyPropertyChanged("FunctionMode");
            NotifyPropertyChanged("InterpolateBetweenSamples");
            NotifyPropertyChanged("JoinGapsAroundNull");
            NotifyPropertyChanged("StoreInSession");
        }

        /// <summary>
        /// Refreshes parameters from the selected output parameter.
        /// </summary>
        private void RefreshOutputParameterParameters()
        {
            NotifyPropertyChanged("OutputParameterDescription");
            NotifyPropertyChanged("OutputParameterIdentifier");
            NotifyPropertyChanged("OutputParameterMaximumValue");
            NotifyPropertyChanged("OutputParameterMinimumValue");
            NotifyPropertyChanged("OutputParameterName");
            NotifyPropertyChanged("OutputParameterUnits");
            NotifyPropertyChanged("OutputParameterFormat");
        }

        /// <summary>
        /// This is the command that will delete the function.
        /// </summary>
        private void RemoveFunction()
        {
            // Removal is requested through the signal bus and not done here. Whatever handles
            // RemoveFunctionDefinition receives the current controller, which may be null.
            signalBus.Send(new RemoveFunctionDefinition(FunctionDefinitionController));
        }

        /// <summary>
        /// Subscribes to events.
        /// </summary>
        private void SubscribeToEvents()
        {
            functionEditorController.FunctionsRefreshed += HandleFunctionsRefreshed;
            functionEditorController.SelectedFunctionDefinitionChanged += HandleSelectedFunctionChanged;
        }

        /// <summary>
        /// Subscribes to signals.
        /// </summary>
        private void SubscribeToSignals()
        {
            // The signal subscription is added to Disposables, so the base class disposal ends it;
            // the controller events are detached by hand.
            Disposables.Add(signalBus.Subscribe<OpenOutputParameterDefinitionProperties>(HandleOpenOutputParameterDefinitionProperties));
        }

        /// <summary>
        /// Unsubscribes from events.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            functionEditorController.FunctionsRefreshed -= HandleFunctionsRefreshed;
            functionEditorController.SelectedFunctionDefinitionChanged -= HandleSelectedFunctionChanged;
        }

        #endregion
    }
}
