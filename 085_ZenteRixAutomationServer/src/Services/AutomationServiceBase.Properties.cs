/*
 * Exposes the properties of a display's properties view model, or of the selected parameter
 * property view models, to automation clients by name, converting values to and from Value
 * objects. PropertiesBase finds a descriptor by name, checks read-only state and fills in missing
 * type names, while each subclass decides where values are read from and written to. Both
 * subclasses change shared controller state when constructed and put back the earlier state in
 * OnDisposeManagedResources, so each instance should be disposed when the client is done with it.
 * The alarms subscription copies its client list under the subscription lock before broadcasting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using ZenteRix.Api;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.EventArgs;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Server.Services
{
    public abstract partial class AutomationServiceBase :
        IAlarmsService,
        IAutomationService,
        IApplicationService,
        IApplicationServiceWeb,
        IDataSourceService,
        IDiagnosticsService,
        IDialogProviderService,
        IDisplayService,
        INumericDisplayService,
        IPageService,
        IParameterDataAccessService,
        IRecorderService,
        ISessionService,
        ISetService,
        ISummaryDisplayService,
        ITimeBaseService,
        ITimeBaseServiceWeb,
        ITracerService,
        IUpdateLoopStatisticsService,
        IWaveformDisplayService,
        IWorkbookService
    {
        /// <summary>
        /// Shared name lookup and Value conversion for property access; subclasses fill Properties
        /// in their constructors and implement GetProperty and SetProperty.
        /// </summary>
        private abstract class PropertiesBase : DisposableBase
        {
            /// <summary>
            /// Stays empty when the subclass found no view model, in which case every get or set
            /// faults with NoPropertyFound.
            /// </summary>
            protected List<PropertyDescriptor> Properties { get; } = new();

            /// <summary>
            /// May stay null, so callers use null-conditional access and treat a missing provider
            /// as allowing writes.
            /// </summary>
            protected IDynamicPropertyStateProvider DynamicPropertyStateProvider { get; set; }

            public Property[] GetProperties()
            {
                return Properties.ToDto(DynamicPropertyStateProvider);
            }

            public Value GetPropertyValue(string propertyName)
            {
                var property = FindProperty(propertyName);
                var value = Value.CreateFromInstance(GetProperty(property));
                // When the created Value carries no type name, the descriptor's declared type is
                // used so the client can still interpret the value.
                if (string.IsNullOrEmpty(value.TypeAssemblyQualifiedName))
                {
                    value.TypeAssemblyQualifiedName = property.PropertyType.AssemblyQualifiedName;
                }
                return value;
            }

            public void SetPropertyValue(string propertyName, Value propertyValue)
            {
                var property = FindProperty(propertyName);

                // A property is refused if its descriptor is read-only or if the dynamic provider
                // reports it read-only at this moment.
                if (property.IsReadOnly || DynamicPropertyStateProvider?.GetPropertyReadOnly(property.Name) == true)
                {
                    throw FaultFactory.CreateSenderFault<DisplayServiceFault>(nameof(ZenteRix.Automation.Api.Constants.FaultReasons.PropertyIsReadOnly), nameof(SetPropertyValue));
                }
                // The declared type is filled in before GetInstance so the incoming value can be
                // turned into an instance of that type.
                if (string.IsNullOrEmpty(propertyValue.TypeAssemblyQualifiedName))
                {
                    propertyValue.TypeAssemblyQualifiedName = property.PropertyType.AssemblyQualifiedName;
                }

                var instance = propertyValue.GetInstance();
                SetProperty(property, instance);
            }

            private PropertyDescriptor FindProperty(string propertyName)
            {
                // Programmatic names are tried first with an invariant-culture, case-insensitive
                // match, then display names with the current culture; a request for "title"
                // matches a property named "Title". On duplicates the first one in list order
                // wins.
                var property = Properties.FirstOrDefault(pd => string.Equals(pd.Name, propertyName, StringComparison.InvariantCultureIgnoreCase));
                if (property == null)
                {
                    property = Properties.FirstOrDefault(pd => string.Equals(pd.DisplayName, propertyName, StringComparison.CurrentCultureIgnoreCase));
                    if (property == null)
                    {
                        throw FaultFactory.CreateSenderFault<DisplayServiceFault>(nameof(ZenteRix.Automation.Api.Constants.FaultReasons.NoPropertyFound), nameof(FindProperty));
                    }
                }
                return property;
            }

            protected abstract object GetProperty(PropertyDescriptor property);
            protected abstract void SetProperty(PropertyDescriptor property, Object instance);
        }

        private sealed partial class AlarmsSubscription : SubscriptionBase<IAlarmsCallbackService>
        {
            /// <summary>
            /// The client dictionary is copied under SubscriptionLock so Broadcast runs on a
            /// snapshot without holding the lock while callbacks run; callback failures go to
            /// OnAlarmCallbackException.
            /// </summary>
            private void OnAlarmTriggeredChanged(object sender, IAlarmTriggeredEventArgs e)
            {
                Dictionary<string, IAlarmsCallbackService> clients;
                lock (SubscriptionLock)
                {
                    clients = new Dictionary<string, IAlarmsCallbackService>(Clients);
                }
                Broadcast(clients, client => client.OnAlarmTriggered(e.TriggeredAlarm), OnAlarmCallbackException);
            }
        }
        
        /// <summary>
        /// Reads and writes properties of the display properties view model that the controller
        /// returns for this display's properties view name.
        /// </summary>
        private sealed class DisplayProperties : PropertiesBase
        {
            public DisplayProperties(IDisplayPropertiesController displayPropertiesController, IDisplayViewModel displayViewModel)
            {
                this.displayViewModel = displayViewModel;
                // The controller can return null, which leaves Properties empty and the provider
                // unset.
                displayPropertiesViewModel = displayPropertiesController.GetDisplayProperties(displayViewModel.DisplayPropertiesViewName);
                if (displayPropertiesViewModel != null)
                {
                    DynamicPropertyStateProvider = displayPropertiesViewModel as IDynamicPropertyStateProvider;
                    // The view model's current display is remembered and replaced only if it
                    // differs, so that disposal can restore it.
                    previousDisplayViewModel = displayPropertiesViewModel.DisplayViewModel;
                    if (!ReferenceEquals(displayViewModel, previousDisplayViewModel))
                    {
                        displayPropertiesViewModel.SetDisplayViewModel(displayViewModel);
                    }
                    // Descriptors come from the view model instance through TypeDescriptor, so
                    // custom type descriptors are honoured.
                    Properties.AddRange(TypeDescriptor.GetProperties(displayPropertiesViewModel).Cast<PropertyDescriptor>());
                }
            }

            protected override object GetProperty(PropertyDescriptor property)
            {
                return property.GetValue(displayPropertiesViewModel);
            }

            protected override void OnDisposeManagedResources()
            {
                // Restores the display view model that was attached before construction; nothing
                // is done if the display was never swapped.
                if (displayPropertiesViewModel != null && !ReferenceEquals(displayViewModel, previousDisplayViewModel))
                {
                    displayPropertiesViewModel.SetDisplayViewModel(previousDisplayViewModel);
                }
            }

            protected override void SetProperty(PropertyDescriptor property, object instance)
            {
                property.SetValue(displayPropertiesViewModel, instance);
            }

            private readonly IDisplayPropertiesViewModel displayPropertiesViewModel;
            private readonly IDisplayViewModel displayViewModel;
            private readonly IDisplayViewModel previousDisplayViewModel;
        }

        private sealed partial class ParameterProperties : PropertiesBase, IDynamicPropertyStateProvider
        {
            /// <summary>
            /// Presents one set of properties for every parameter property view model selected for
            /// this display, and acts as its own dynamic state provider by combining the per-item
            /// providers.
            /// </summary>
            public ParameterProperties(IParameterPropertiesController parameterPropertiesController, IDisplayViewModel displayViewModel, IParameterSetController parameterSetController)
            {
                this.parameterPropertiesController = parameterPropertiesController;
                this.displayViewModel = displayViewModel;
                DynamicPropertyStateProvider = this;

                // Selects parameter properties at Display level for the display's parameter
                // controllers; the earlier level and selection come back through the out
                // parameters for disposal.
                var selectedParameterPropertiesViewModels = parameterPropertiesController.GetParameterProperties(PropertyLevel.Display, displayViewModel.ParameterPropertiesViewName, parameterSetController.ParameterControllers, out previousPropertyLevel, out previousParametersControllersSelection);
                // Each view model is paired with its IDynamicPropertyStateProvider view, or null
                // if it does not implement that interface.
                parameterProperties = selectedParameterPropertiesViewModels.Select(p => (p, dynamicPropertyStateProvider: p as IDynamicPropertyStateProvider)).ToList();
                var parameterProperty = parameterProperties.Select(p => p.p).FirstOrDefault();
                if (parameterProperty != null)
                {
                    // Descriptors are taken from the first view model only and then applied to all
                    // of them; with no selection, Properties stays empty.
                    Properties.AddRange(TypeDescriptor.GetProperties(parameterProperty).Cast<PropertyDescriptor>());
                }
            }

            /// <summary>
            /// Global, standard-value and text-conversion queries defer to the first item's
            /// provider and fall back to false or null when there is none.
            /// </summary>
            bool IDynamicPropertyStateProvider.GetPropertyCanMakeGlobal(string propertyName)
            {
                return parameterProperties.Select(p => p.Item2).FirstOrDefault()?.GetPropertyCanMakeGlobal(propertyName) ?? false;
            }

            bool IDynamicPropertyStateProvider.GetPropertyHasStandardValues(string propertyName)
            {
                return parameterProperties.Select(p => p.Item2).FirstOrDefault()?.GetPropertyHasStandardValues(propertyName) ?? false;
            }

            bool IDynamicPropertyStateProvider.GetPropertyReadOnly(string propertyName)
            {
                // A property counts as read-only if any selected item reports it so.
                return parameterProperties.Select(p => p.Item2).Any(d => d.GetPropertyReadOnly(propertyName));
            }

            System.Collections.IEnumerable IDynamicPropertyStateProvider.GetPropertyStandardValues(string propertyName)
            {
                return parameterProperties.Select(p => p.Item2).FirstOrDefault()?.GetPropertyStandardValues(propertyName);
            }

            System.Collections.IEnumerable IDynamicPropertyStateProvider.GetPropertyTextConversions()
            {
                return parameterProperties.Select(p => p.Item2).FirstOrDefault()?.GetPropertyTextConversions();
            }

            bool IDynamicPropertyStateProvider.GetPropertyVisible(string propertyName)
            {
                // A property is visible only if every selected item reports it visible; with no
                // items, All returns true.
                return parameterProperties.Select(p => p.Item2).All(d => d.GetPropertyVisible(propertyName));
            }

            /// <summary>
            /// Returns the value shared by all selected items, or null if they differ. For example,
            /// values 5, 5, 5 give 5, values 5 and 7 give null, and no items give null. Equality
            /// uses the first value's Equals, and a null first value matches only later nulls.
            /// </summary>
            protected override object GetProperty(PropertyDescriptor property)
            {
                var first = true;
                object firstValue = null;
                foreach (var parameterProperty in parameterProperties.Select(p => p.Item1))
                {
                    var value = property.GetValue(parameterProperty);
                    if (first)
                    {
                        firstValue = value;
                        first = false;
                    }
                    else if (firstValue == null ? value != null : !firstValue.Equals(value))
                    {
                        return null;
                    }
                }
                return firstValue;
            }

            protected override void OnDisposeManagedResources()
            {
                // Restores the earlier property level and parameter selection in the controller;
                // the new out values are discarded.
                parameterPropertiesController.GetParameterProperties(previousPropertyLevel, displayViewModel.ParameterPropertiesViewName, previousParametersControllersSelection, out _, out _);
            }

            protected override void SetProperty(PropertyDescriptor property, Object instance)
            {
                // Writes the same instance into every selected item, so one set updates them all.
                foreach (var parameterProperty in parameterProperties.Select(p => p.Item1))
                {
                    property.SetValue(parameterProperty, instance);
                }
            }

            private readonly IDisplayViewModel displayViewModel;
            private readonly IReadOnlyCollection<(ISelectedParameterPropertiesViewModel p, IDynamicPropertyStateProvider dynamicPropertyStateProvider)> parameterProperties;
            private readonly IParameterPropertiesController parameterPropertiesController;
            private readonly IReadOnlyCollection<IParameterController> previousParametersControllersSelection;
            private readonly PropertyLevel previousPropertyLevel;
        }
    }
}
