using System.Collections;
using System.ComponentModel;
using ZenteRix.Api;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ParameterProperties;

namespace ZenteRix.Platform.Presentation.Wpf.ParameterProperties
{
    /// <summary>
    /// Base of the parameter properties view models: the parameter whose properties are edited, and the
    /// updates that a function parameter's changes make to its function's definition.
    /// </summary>
    public abstract class SelectedParameterPropertiesViewModel : DisposableBindableBase, ISelectedParameterPropertiesViewModel, IDynamicPropertyStateProvider
    {
        private readonly IFunctionService functionService;

        protected SelectedParameterPropertiesViewModel(IParameterPropertyService parameterPropertyService, IParameterController parameterController,
            ISignalBus signalBus, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IFunctionService functionService)
        {
            ParameterController = parameterController;
            this.functionService = functionService;
            parameterController.ModelPropertyChanged += HandleParameterControllerModelPropertyChanged;
            SyncDefaultValues();
        }

        /// <summary>
        /// Whether the property cannot be edited: by default while the parameter is not available.
        /// </summary>
        public virtual bool GetPropertyReadOnly(string propertyName)
        {
            return !ParameterController.IsAvailable;
        }

        public virtual bool GetPropertyCanMakeGlobal(string propertyName) => DynamicPropertyStates.CanMakeGlobal(this, propertyName);

        public virtual bool GetPropertyHasStandardValues(string propertyName) => DynamicPropertyStates.HasStandardValues(this, propertyName);

        public virtual IEnumerable GetPropertyStandardValues(string propertyName) => DynamicPropertyStates.StandardValues(this, propertyName);

        public virtual bool GetPropertyVisible(string propertyName) => DynamicPropertyStates.Visible(this, propertyName);

        /// <summary>
        /// The text conversions of the properties' values: a parameter's properties have none of their own.
        /// </summary>
        public virtual IEnumerable GetPropertyTextConversions() => new object[0];

        /// <summary>
        /// Puts the properties back to the values they had when the view model was made; the base tells bindings to read
        /// every property again.
        /// </summary>
        public virtual void Reset()
        {
            NotifyPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Keeps the parameter's current values as the ones <see cref="Reset"/> puts back (run when the view model is made);
        /// the base tells bindings to read every property.
        /// </summary>
        protected virtual void SyncDefaultValues()
        {
            NotifyPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Runs when a property of the parameter's model changed: the property of that name is read again.
        /// </summary>
        protected virtual void ParameterControllerModelPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            NotifyPropertyChanged(propertyChangedEventArgs.PropertyName);
        }

        protected override void OnDisposeManagedResources()
        {
            ParameterController.ModelPropertyChanged -= HandleParameterControllerModelPropertyChanged;
            base.OnDisposeManagedResources();
        }

        private void HandleParameterControllerModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ParameterControllerModelPropertyChanged(sender, e);
        }

        public IParameterController ParameterController { get; }

        /// <summary>
        /// The parameter's name (a function parameter's is its function's).
        /// </summary>
        public string Name => ParameterController.Name;

        protected double FilterFrequency => ParameterController.FilterFrequency;

        protected FilterType FilterType => ParameterController.FilterType;

        protected void UpdateFunctionDefinitionFormatString(string functionName, string formatString)
        {
            functionService.UpdateFunctionDefinitionFormatString(functionName, formatString);
        }

        protected void UpdateFunctionDefinitionDisplayMaximum(string functionName, double displayMaximum)
        {
            functionService.UpdateFunctionDefinitionDisplayMaximum(functionName, displayMaximum);
        }

        protected void UpdateFunctionDefinitionDisplayMinimum(string functionName, double displayMinimum)
        {
            functionService.UpdateFunctionDefinitionDisplayMinimum(functionName, displayMinimum);
        }

        protected void UpdateFunctionDefinitionWarningMaximum(string functionName, double warningMaximum)
        {
            functionService.UpdateFunctionDefinitionWarningMaximum(functionName, warningMaximum);
        }

        protected void UpdateFunctionDefinitionWarningMinimum(string functionName, double warningMinimum)
        {
            functionService.UpdateFunctionDefinitionWarningMinimum(functionName, warningMinimum);
        }
    }
}
