/*
 * Implements the display, dialog, diagnostics and lookup parts of the automation service class
 * that serves many service contracts at once. Public display and dialog operations check string
 * arguments on the calling thread, then do their lookups and changes inside a delegate passed to
 * CallOnMainThread. Private Find and Get helpers turn identifiers (sets, composite sessions,
 * sessions, displays, registered services) into controllers, and throw a FaultFactory fault of the
 * caller's TFault type when nothing matches. The Init methods fill serviceConnectionController and
 * profilingService from a component resolver, so they must run before the operations that read
 * those fields.
 */
using CoreWCF;
using ZenteRix;
using ZenteRix.Api;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.AxisMapping;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Server.Properties;
using SELNEVO.Core;
using Display = ZenteRix.Automation.Api.Models.Display;
using ISessionService = ZenteRix.Automation.Api.ISessionService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Automation.Server.Services
{
    public abstract partial class AutomationServiceBase : IAlarmsService, IAutomationService, IApplicationService, IApplicationServiceWeb, IDataSourceService,
            IDiagnosticsService, IDialogProviderService, IDisplayService, INumericDisplayService, IPageService,
            IParameterDataAccessService, IRecorderService, ISessionService, ISetService, ISummaryDisplayService,
            ITimeBaseService, ITimeBaseServiceWeb, ITracerService, IUpdateLoopStatisticsService, IWaveformDisplayService, IWorkbookService
    {

        #region UnsupportedFeature

        /// <summary>
        /// Finds a session in two steps: it finds the composite session from the Set and
        /// CompositeSession parts of the id, then picks the first controller whose
        /// InstanceIdentifier equals the Session part. For example, an id with Set A,
        /// CompositeSession B and Session C looks up composite {A, B} and then the controller with
        /// instance C. An id that fails IsValidSession is rejected before any lookup.
        /// </summary>
        private ISessionController FindSession<TFault>(SessionId sessionId) where TFault : new()
        {
            if (!sessionId.IsValidSession())
            {
                throw FaultFactory.CreateSenderFault<TFault>("SessionExpected", "FindSession");
            }

            // The lookup id copies only Set and CompositeSession; its Session part keeps its
            // default value.
            var compositeSessionId = new SessionId
            {
                Set = sessionId.Set,
                CompositeSession = sessionId.CompositeSession
            };
            var result = FindCompositeSession<TFault>(compositeSessionId).SessionControllers.FirstOrDefault(s =>
                s.InstanceIdentifier == sessionId.Session);

            if (result == null)
            {
                throw FaultFactory.CreateSenderFault<TFault>("NoSessionFound", "FindSession");
            }

            return result;
        }


        /// <summary>
        /// When the licence option does not validate, the method returns early and
        /// serviceConnectionController is never assigned. GetServiceConnections checks the same
        /// option before it reads the field.
        /// </summary>
        private void InitDataSourceService(IComponentResolver componentResolver)
        {
            if (!licenseService.ValidateLicenceOption("RTA Data Service Connections"))
                return;

            this.serviceConnectionController = componentResolver.Resolve<IServiceConnectionController>();
            // The null-conditional call skips Initialise without error if the resolver returns
            // null.
            this.serviceConnectionController?.Initialise();
        }
        #endregion UnsupportedFeature

        /// <summary>
        /// Takes the first container whose instance identifier, cast to Guid, equals setId. On no
        /// match it writes a trace line and then throws a NoSetFound sender fault of the caller's
        /// fault type.
        /// </summary>
        private ICompositeSessionContainerController FindSet<TFault>(ObjectId setId) where TFault : new()
        {
            ICompositeSessionContainerController result = sessionService.CompositeSessionContainerControllers.FirstOrDefault(cssc => (Guid)cssc.InstanceIdentifier == setId);

            if (result == null)
            {
                LogTrace("Set does not exist.");
                throw FaultFactory.CreateSenderFault<TFault>("NoSetFound", "FindSet");
            }

            return result;
        }

        /// <summary>
        /// Display-based lookup of a service implementation. If the display's view model does not
        /// implement IAutomationServiceProvider&lt;TService&gt;, the as-cast yields null and the
        /// caller's own reason becomes a sender fault. A provider that returns a null
        /// implementation gives a NoServiceImplementation receiver fault instead, so the two cases
        /// stay apart.
        /// </summary>
        private TService GetAutomationServiceImplementation<TService, TFault>(ObjectId displayId, string noDisplayFoundFaultReason)
            where TService : IAutomationService
            where TFault : new()
        {
            IAutomationServiceProvider<TService> displayViewModel = FindDisplay<TFault>(displayId) as IAutomationServiceProvider<TService>;

            if (displayViewModel == null)
            {
                throw FaultFactory.CreateSenderFault<TFault>(noDisplayFoundFaultReason, "GetAutomationServiceImplementation");
            }

            TService implementation = displayViewModel.GetImplementation();

            if (implementation == null)
            {
                throw FaultFactory.CreateReceiverFault<TFault>("NoServiceImplementation", "GetAutomationServiceImplementation");
            }

            return implementation;
        }

        /// <summary>
        /// Registry-based lookup keyed by typeof(TService). A missing entry throws a sender fault
        /// with the caller's reason. An entry of the wrong type throws
        /// InvalidAutomationRegistration.
        /// </summary>
        private TService GetAutomationServiceImplementation<TService, TFault>(string faultReason)
            where TService : IAutomationServices
            where TFault : new()
        {
            if (!servicesRegistry.TryGet(typeof(TService), out var serviceImplementation))
            {
                throw FaultFactory.CreateSenderFault<TFault>(faultReason, "GetAutomationServiceImplementation");
            }

            try
            {
                // The explicit cast throws InvalidCastException for an incompatible registration,
                // and the catch below turns that into a fault.
                return (TService)serviceImplementation;
            }
            catch (InvalidCastException)
            {
                throw FaultFactory.CreateSenderFault<TFault>("InvalidAutomationRegistration", "GetAutomationServiceImplementation");
            }
        }

        private CompositeSessionKey GetCompositeSessionKey<TFault>(SessionId sessionId) where TFault : new()
        {
            return FindCompositeSession<TFault>(sessionId).Key;
        }

        /// <summary>
        /// Scans the composite sessions of every container and keeps each one that holds any
        /// session controller with this key. A session that belongs to two composite sessions
        /// yields both. ToList takes a snapshot when the call is made, so later changes do not show
        /// in the result.
        /// </summary>
        private IReadOnlyCollection<ICompositeSessionController> GetCompositeSessions(SessionKey key)
        {
            return sessionService.CompositeSessionContainerControllers
                .SelectMany(cscc => cscc.CompositeSessions)
                .Where(csc => csc.SessionControllers.Any(sc => sc.Key == key))
                .ToList();
        }

        /// <summary>
        /// Same search, but an empty result becomes a NoSessionsFound sender fault, so callers
        /// never receive an empty sequence.
        /// </summary>
        private IEnumerable<ICompositeSessionController> GetCompositeSessions<TFault>(SessionKey key) where TFault : new()
        {
            IReadOnlyCollection<ICompositeSessionController> result = GetCompositeSessions(key);

            if (!result.Any())
            {
                throw FaultFactory.CreateSenderFault<TFault>("NoSessionsFound", "GetCompositeSessions");
            }

            return result;
        }

        /// <summary>
        /// Reads the CoreWCF session id of the operation in progress. It is static and depends only
        /// on OperationContext.Current; a null or empty id throws NoSession.
        /// </summary>
        private static string GetOperationCurrentSessionId<TFault>() where TFault : new()
        {
            string sessionId = OperationContext.Current.SessionId;

            if (string.IsNullOrEmpty(sessionId))
            {
                throw FaultFactory.CreateSenderFault<TFault>("NoSession", "GetOperationCurrentSessionId");
            }

            return sessionId;
        }

        private SessionKey GetSessionKey<TFault>(SessionId sessionId) where TFault : new()
        {
            return FindSession<TFault>(sessionId).Key;
        }

        private IUpdateLoopStats GetUpdateLoopStats()
        {
            return updateLoop.Stats;
        }

        #region UnsupportedFeature
        /// <summary>
        /// The licence check comes first, so serviceConnectionController is read only when
        /// InitDataSourceService could have assigned it. ToArray runs inside the delegate, so every
        /// connection is converted to a DTO before CallOnMainThread returns, not later when the
        /// caller enumerates.
        /// </summary>
        public ServiceConnection[] GetServiceConnections()
        {
            if (!licenseService.ValidateLicenceOption("RTA Data Service Connections"))
                throw FaultFactory.CreateSenderFault<DataSourceServiceFault>("FeatureNotImplemented", "GetServiceConnections");

            return CallOnMainThread(() =>
            {
                return serviceConnectionController.ServiceConnections.Select(c => c.ToDto()).ToArray();
            });
        }
        #endregion UnsupportedFeature

        /// <summary>
        /// Unlike the display operations, the profiling calls below do not go through
        /// CallOnMainThread.
        /// </summary>
        public DiagnosticProfilingSettings GetProfilingSettings()
        {
            return profilingService.ToDto();
        }

        /// <summary>
        /// Each profiling operation reports a false result from profilingService as a
        /// ProfilingFailed receiver fault, with its own operation name as the second label.
        /// </summary>
        public void StartMemoryProfiling()
        {
            if (!profilingService.StartMemoryProfiling())
            {
                throw FaultFactory.CreateReceiverFault<ProfilingFault>(new ProfilingFault(),
                    "ProfilingFailed", "StartMemoryProfiling");
            }
        }

        /// <summary>
        /// Same pattern as StartMemoryProfiling, applied to performance profiling.
        /// </summary>
        public void StartPerformanceProfiling()
        {
            if (!profilingService.StartPerformanceProfiling())
            {
                throw FaultFactory.CreateReceiverFault<ProfilingFault>(new ProfilingFault(),
                    "ProfilingFailed", "StartPerformanceProfiling");
            }
        }

        /// <summary>
        /// A false result, including one where memory profiling was never started if the service
        /// reports it that way, becomes a ProfilingFailed fault.
        /// </summary>
        public void StopMemoryProfiling()
        {
            if (!profilingService.StopMemoryProfiling())
            {
                throw FaultFactory.CreateReceiverFault<ProfilingFault>(new ProfilingFault(),
                    "ProfilingFailed", "StopMemoryProfiling");
            }
        }

        /// <summary>
        /// Same pattern for stopping performance profiling.
        /// </summary>
        public void StopPerformanceProfiling()
        {
            if (!profilingService.StopPerformanceProfiling())
            {
                throw FaultFactory.CreateReceiverFault<ProfilingFault>(new ProfilingFault(),
                    "ProfilingFailed", "StopPerformanceProfiling");
            }
        }

        /// <summary>
        /// Same pattern for a single memory snapshot.
        /// </summary>
        public void TakeMemorySnapshot()
        {
            if (!profilingService.TakeMemorySnapshot())
            {
                throw FaultFactory.CreateReceiverFault<ProfilingFault>(new ProfilingFault(),
                    "ProfilingFailed", "TakeMemorySnapshot");
            }
        }

        /// <summary>
        /// Unlike InitDataSourceService, there is no licence gate and no null check here.
        /// </summary>
        private void InitDiagnosticsService(IComponentResolver componentResolver)
        {
            this.profilingService = componentResolver.Resolve<IProfilingService2>();
        }

        /// <summary>
        /// Both lookups use DialogProviderServiceFault. The display and its page are activated
        /// before the dialog opens. Every controller of the matched parameter set is passed as a
        /// list, together with the display's parameter-properties view name, at
        /// PropertyLevel.Source.
        /// </summary>
        public void OpenDisplayParameterProperties(ObjectId displayId, string parameterIdentifier)
        {
            CallOnMainThread(() =>
            {
                IDisplayViewModel displayViewModel = FindDisplayAndEnsureIsActive<DialogProviderServiceFault>(displayId);
                IParameterSetController parameterController = FindDisplayParameter<DialogProviderServiceFault>(displayViewModel, parameterIdentifier);
                this.parameterPropertiesController.ShowParameterProperties(
                    parameterController.ParameterControllers.ToList(),
                    PropertyLevel.Source,
                    displayViewModel.ParameterPropertiesViewName);
            });
        }

        /// <summary>
        /// The display is activated first, then its properties dialog is shown at
        /// PropertyLevel.Source using the display's own view name.
        /// </summary>
        public void OpenDisplayProperties(ObjectId displayId)
        {
            CallOnMainThread(() =>
            {
                IDisplayViewModel displayViewModel = FindDisplayAndEnsureIsActive<DialogProviderServiceFault>(displayId);
                this.displayPropertiesController.ShowDisplayProperties(displayViewModel.DisplayPropertiesViewName, PropertyLevel.Source);
            });
        }

        /// <summary>
        /// Needs no identifiers; it only sends a ShowSessionBrowser signal on the signal bus from
        /// inside the main-thread delegate.
        /// </summary>
        public void OpenSessionBrowser()
        {
            CallOnMainThread(() =>
            {
                this.signalBus.Send(new ShowSessionBrowser());
            });
        }

        /// <summary>
        /// Resolves the display, then its parent page through Display.ParentIdentity, and activates
        /// the page before the display. Each write is skipped when the object is already active.
        /// The display is made active through ActiveDisplayManager, not by setting its flag
        /// directly.
        /// </summary>
        private IDisplayViewModel FindDisplayAndEnsureIsActive<TFault>(ObjectId displayId) where TFault : new()
        {
            IDisplayViewModel displayViewModel = FindDisplay<TFault>(displayId);
            IPageViewModel pageViewModel = FindPage<TFault>(displayViewModel.Display.ParentIdentity);

            if (!pageViewModel.IsActive)
                pageViewModel.IsActive = true;

            if (!displayViewModel.IsActive)
            {
                this.ActiveDisplayManager.SetActiveDisplay(displayViewModel);
            }

            return displayViewModel;
        }
    }

    #region DisplayService

    public abstract partial class AutomationServiceBase
    {
        /// <summary>
        /// The blank-identifier check runs before CallOnMainThread, so null, empty or
        /// whitespace-only input such as "  " fails without any lookup. Inside the delegate, the
        /// display lookup fails with DisplayServiceFault. Both a provider that cannot add
        /// parameters and a missing parameter set fail with AddDisplayParameterFailedFault. The new
        /// controller is returned as a DTO.
        /// </summary>
        public DisplayParameter AddDisplayParameter(ObjectId displayId, string parameterIdentifier)
        {
            if (String.IsNullOrWhiteSpace(parameterIdentifier))
            {
                throw FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault("parameterIdentifier", Resources.ParameterIdentifierCannotBeEmpty),
                    "InvalidParameterIdentifier", "AddDisplayParameter");
            }

            return CallOnMainThread(() =>
            {
                IDisplayViewModel displayViewModel = FindDisplay<DisplayServiceFault>(displayId);
                IParameterSetProvider provider = displayViewModel.ParameterSetProvider;

                if (!provider.CanAddParameters)
                {
                    throw FaultFactory.CreateReceiverFault<AddDisplayParameterFailedFault>("ParameterNotAdded", "AddDisplayParameter");
                }

                IParameterSet definition = FindParameterSet<AddDisplayParameterFailedFault>(displayViewModel, parameterIdentifier);
                IParameterSetController controller = provider.AddParameterSet(definition, null, false);

                return controller.ToDto();
            });
        }

        /// <summary>
        /// Associates (syncs) a set to a display
        /// </summary>
        /// <param name="displayId">Identifier of display to be synced</param>
        /// <param name="setId">Identifier of set to sync with display</param>
        public void AssociateSetToDisplay(ObjectId displayId, ObjectId setId)
        {
            // A display locked to its current association refuses any change, including clearing.
            // An empty setId skips FindSet and passes CompositeSessionContainerIdentifier.Empty,
            // which clears the association. Any other id must match an existing set or a
            // NoSetFound fault is thrown.
            CallOnMainThread(() =>
            {
                IDisplayViewModel displayViewModel = FindDisplay<DisplayServiceFault>(displayId);

                if (displayViewModel.IsLockedToCurrentAssociation)
                {
                    throw FaultFactory.CreateSenderFault<DisplayServiceFault>("SetAssociationLocked", "AssociateSetToDisplay");
                }

                CompositeSessionContainerIdentifier compositeSessionContainerIdentifier = CompositeSessionContainerIdentifier.Empty;

                if (!setId.IsEmpty)
                {
                    ICompositeSessionContainerController sessionController = FindSet<DisplayServiceFault>(setId);
                    compositeSessionContainerIdentifier = sessionController.InstanceIdentifier;
                }

                displayViewModel.SetCompositeSessionContainer(compositeSessionContainerIdentifier, true);
            });
        }

        /// <summary>
        /// The cycling is keyed by the display's ScopeIdentity, not by the displayId passed in.
        /// </summary>
        public void CycleDisplayXAxisMapping(ObjectId displayId)
        {
            CallOnMainThread(() =>
            {
                IDisplayViewModel displayViewModel = FindDisplay<DisplayServiceFault>(displayId);

                this.xAxisMappingSelector.CycleXAxisMappingForDisplay(displayViewModel.ScopeIdentity);
            });
        }

        /// <summary>
        /// The DTO is built inside the delegate, so the view model is read only there.
        /// </summary>
        public Display GetDisplay(ObjectId displayId)
        {
            return CallOnMainThread(() =>
            {
                return FindDisplay<DisplayServiceFault>(displayId).ToDto();
            });
        }

        /// <summary>
        /// Matches by instance identifier, not by the string parameter identifier, so there is no
        /// blank-string check.
        /// </summary>
        public DisplayParameter GetDisplayParameterById(ObjectId displayId, ObjectId parameterInstanceIdentifier)
        {
            return CallOnMainThread(() =>
            {
                IDisplayViewModel displayViewModel = FindDisplay<DisplayServiceFault>(displayId);
                IParameterSetController parameterController = FindDisplayParameter<DisplayServiceFault>(displayViewModel, parameterInstanceIdentifier);
                return parameterController.ToDto();
            });
        }

        /// <summary>
        /// A ParameterProperties wrapper is created for each call and disposed by the using block
        /// once GetProperties has returned its array.
        /// </summary>
        public Property[] GetDisplayParameterProperties(ObjectId displayId, string parameterIdentifier)
        {
            if (String.IsNullOrWhiteSpace(parameterIdentifier))
            {
                throw FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault("parameterIdentifier", Resources.ParameterIdentifierCannotBeEmpty),
                    "InvalidParameterIdentifier", "GetDisplayParameterProperties");
            }

            return CallOnMainThread(() =>
            {
                IDisplayViewModel displayViewModel = FindDisplay<DisplayServiceFault>(displayId);
                IParameterSetController parameterController = FindDisplayParameter<DisplayServiceFault>(displayViewModel, parameterIdentifier);

                using (ParameterProperties parameterProperties = new ParameterProperties(parameterPropertiesController, displayViewModel, parameterController))
                {
                    return parameterProperties.GetProperties();
                }
            });
        }

        /// <summary>
        /// The checks run in order, so if both parameterIdentifier and propertyName are blank, only
        /// InvalidParameterIdentifier is reported.
        /// </summary>
        public Value GetDisplayParameterPropertyValue(ObjectId displayId, string parameterIdentifier, string propertyName)
        {
            if (String.IsNullOrWhiteSpace(parameterIdentifier))
            {
                throw  FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault("parameterIdentifier", Resources.ParameterIdentifierCannotBeEmpty),
                    "InvalidParameterIdentifier", "GetDisplayParameterPropertyValue");
            }

            if (String.IsNullOrWhiteSpace(propertyName))
            {
                throw FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault("propertyName", Resources.PropertyNameCannotBeEmpty),
                    "InvalidPropertyName", "GetDisplayParameterPropertyValue");
            }

            return CallOnMainThread(() =>
            {
                IDisplayViewModel displayViewModel = FindDisplay<DisplayServiceFault>(displayId);
                IParameterSetController parameterController = FindDisplayParameter<DisplayServiceFault>(displayViewModel, parameterIdentifier);

                // The wrapper lives only for this single read; the value is returned from inside
                // the using block, so disposal happens after it is obtained.
                using (ParameterProperties parameterProperties = new ParameterProperties(parameterPropertiesController, displayViewModel, parameterController))
                {
                    return parameterProperties.GetPropertyValue(propertyName);
                }
            });
        }

        /// <summary>
        /// Converts every parameter set controller to a DTO; a display with no parameters returns
        /// an empty array, not a fault.
        /// </summary>
        public DisplayParameter[] GetDisplayParameters(ObjectId displayId)
        {
            return CallOnMainThread(() =>
            {
                return FindDisplay<DisplayServiceFault>(displayId).ParameterSetProvider.ParameterSetControllers.Select(pc => pc.ToDto()).ToArray();
            });
        }

        /// <summary>
        /// Same wrapper pattern as for parameter properties, using DisplayProperties around the
        /// display view model alone.
        /// </summary>
        public Property[] GetDisplayProperties(ObjectId displayId)
        {
            return CallOnMainThread(() =>
            {
                IDisplayViewModel displayViewModel = FindDisplay<DisplayServiceFault>(displayId);

                using (DisplayProperties displayProperties = new DisplayProperties(displayPropertiesController, displayViewModel))
                {
                    return displayProperties.GetProperties();
                }
            });
        }

        /// <summary>
        /// propertyName is checked on the calling thread; an unknown but non-blank name is left to
        /// DisplayProperties.GetPropertyValue.
        /// </summary>
        public Value GetDisplayPropertyValue(ObjectId displayId, string propertyName)
        {
            if (String.IsNullOrWhiteSpace(propertyName))
            {
                throw FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault("propertyName", Resources.PropertyNameCannotBeEmpty),
                    "InvalidPropertyName", "GetDisplayPropertyValue");
            }

            return CallOnMainThread(() =>
            {
                IDisplayViewModel displayViewModel = FindDisplay<DisplayServiceFault>(displayId);

                using (DisplayProperties displayProperties = new DisplayProperties(displayPropertiesController, displayViewModel))
                {
                    return displayProperties.GetPropertyValue(propertyName);
                }
            });
        }

        /// <summary>
        /// The time base comes from FindOrCreateTimebase, called with the resolved view model
        /// inside the main-thread delegate.
        /// </summary>
        public TimeBase GetDisplayTimeBase(ObjectId displayId)
        {
            return CallOnMainThread(() =>
            {
                IDisplayViewModel displayViewModel = FindDisplay<DisplayServiceFault>(displayId);

                return FindOrCreateTimebase(displayViewModel);
            });
        }

        /// <summary>
        /// ForceRemove is set before IsOpen is cleared, so the flag is already in place when the
        /// close takes effect.
        /// </summary>
        public void RemoveDisplay(ObjectId displayId)
        {
            CallOnMainThread(() =>
            {
                IDisplayViewModel displayViewModel = FindDisplay<DisplayServiceFault>(displayId);

                displayViewModel.ForceRemove = true;
                displayViewModel.IsOpen = false;
            });
        }

        /// <summary>
        /// A missing display throws DisplayServiceFault, while a missing parameter on an existing
        /// display throws RemoveDisplayParameterFailedFault, so callers can tell the two cases
        /// apart.
        /// </summary>
        public void RemoveDisplayParameter(ObjectId displayId, string parameterIdentifier)
        {
            if (String.IsNullOrWhiteSpace(parameterIdentifier))
            {
                throw FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault("parameterIdentifier", Resources.ParameterIdentifierCannotBeEmpty),
                    "InvalidParameterIdentifier", "RemoveDisplayParameter");
            }

            CallOnMainThread(() =>
            {
                IDisplayViewModel displayViewModel = FindDisplay<DisplayServiceFault>(displayId);

                IParameterSetController parameterControllerToRemove = FindDisplayParameter<RemoveDisplayParameterFailedFault>(displayViewModel, parameterIdentifier);

                displayViewModel.ParameterSetProvider.RemoveParameterSetController(parameterControllerToRemove);
            });
        }

        /// <summary>
        /// Identifier-based twin of RemoveDisplayParameter, with the same split between fault
        /// types.
        /// </summary>
        public void RemoveDisplayParameterById(ObjectId displayId, ObjectId parameterInstanceIdentifier)
        {
            CallOnMainThread(() =>
            {
                IDisplayViewModel displayViewModel = FindDisplay<DisplayServiceFault>(displayId);

                IParameterSetController parameterControllerToRemove = FindDisplayParameter<RemoveDisplayParameterFailedFault>(
                    displayViewModel,
                    parameterInstanceIdentifier);

                displayViewModel.ParameterSetProvider.RemoveParameterSetController(parameterControllerToRemove);
            });
        }

        /// <summary>
        /// Blank names are rejected; any other name is stored as the title exactly as given, with
        /// no trimming.
        /// </summary>
        public void RenameDisplay(ObjectId displayId, string name)
        {
            if (String.IsNullOrWhiteSpace(name))
            {
                throw FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault("name", Resources.NameCannotBeEmpty),
                    "InvalidName", "RenameDisplay");
            }

            CallOnMainThread(() =>
            {
                IDisplayViewModel displayViewModel = FindDisplay<DisplayServiceFault>(displayId);
                displayViewModel.Title = name;
            });
        }
        #endregion

    }
}
