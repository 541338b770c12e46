/*
 * Keeps one process-wide registry of data services and the transform and model metadata they
 * provide, and plugs them into parameter data access. The composition flag must be set before
 * creation. The constructor registers CreatePda with PdaFactory. That callback parses an
 * identifier with DataServiceIdentifierBuilder, finds the registered metadata by name and asks the
 * owning service for a PDA, or returns null so the default PDA is used. After registration,
 * InitializeRegisteredDataServices starts each service on its own task and subscribes to session
 * events, so each added non-remote session runs the automatic, configured models.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.DataServices.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Common.IoC;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.UI;

namespace PRIDETIX.SqlRace.DataServices
{
    public sealed class DataServiceManager : IDataServiceManager, IDisposable
    {
        /// <summary>
        /// Key under which session event details carry the Session object.
        /// </summary>
        private const string SessionEventKey = "Session";

        private readonly PRIDETIX.SqlRace.Domain.ISessionManager sessionManager;
        private readonly PRIDETIX.SqlRace.Common.ConfigurationStore.ISettingsStore settingsStore;
        private static DataServiceManager dataServiceManager;
        /// <summary>
        /// Keyed by metadata object, while FindTransformMetadata and FindModelMetadata look entries
        /// up by name with a linear scan.
        /// </summary>
        private readonly ConcurrentDictionary<ITransformMetadata, ITransformDataService> registeredTransforms = new ConcurrentDictionary<ITransformMetadata, ITransformDataService>();
        private readonly ConcurrentDictionary<IModelMetadata, IModelDataService> registeredModels = new ConcurrentDictionary<IModelMetadata, IModelDataService>();
        /// <summary>
        /// Holds every registered service, keyed by Name, and is the set that gets started and
        /// disposed. TryAdd keeps the first service under a name and does not store later ones,
        /// though their metadata still goes into the maps above.
        /// </summary>
        private readonly ConcurrentDictionary<string, IDataService> registeredServices = new ConcurrentDictionary<string, IDataService>();
        /// <summary>
        /// Shown by ShowDataServicesDialog. It starts empty and is replaced whole by
        /// ConfigureServiceUis.
        /// </summary>
        private List<IDataServiceSettingsUI> dataServiceUis;

        private bool disposed;
        private readonly ISqlRaceStopwatch sqlRaceStopwatch;

        /// <summary>
        /// Leaves every field at its default, including a null session manager and stopwatch.
        /// </summary>
        private DataServiceManager() { }

        private DataServiceManager(PRIDETIX.SqlRace.Domain.ISessionManager sessionManager)
        {
            sqlRaceStopwatch = new SqlRaceStopwatchTimer();
            dataServiceUis = new List<IDataServiceSettingsUI>();
            // From this point PdaFactory calls back into this instance for every identifier it is
            // asked to resolve.
            PdaFactory.Instance.RegisterFactory(CreatePda);
            this.sessionManager = sessionManager;
            settingsStore = PRIDETIX.SqlRace.Common.IoC.ServiceLocator.Current.GetInstance<PRIDETIX.SqlRace.Common.ConfigurationStore.ISettingsStore>();
        }

        /// <summary>
        /// Without an explicit Dispose, this only sets the disposed flag: the event handler stays
        /// attached and services are not disposed.
        /// </summary>
        ~DataServiceManager()
        {
            Dispose(false);
        }

        /// <summary>
        /// Must be set true before CreateDataServiceManager is called, or CheckInitialized throws
        /// ApplicationException.
        /// </summary>
        internal static bool InitializedByComposition { get; set; }
        
        /// <summary>
        /// Attached by InitializeRegisteredDataServices. It ignores every event type except Added
        /// and skips sessions on remote connections. Models in Manual mode never run from here.
        /// </summary>
        private void SessionEventOccurredEventHandler(object sender, SessionEventArgs e)
        {
            if (e.EventType != SessionEventType.Added)
            {
                return;
            }
            
            Session session = GetSession(e.EventDetails);
            if (session.SessionContext.ConnectionContext.IsRemote)
            {
                return;
            }

            foreach (var modelPair in registeredModels)
            {
                if (modelPair.Value.Mode == Mode.Automatic && modelPair.Value.Configured)
                {
                    RunModel(session, modelPair.Value, modelPair.Key);
                }
            }
        }
        
        /// <summary>
        /// Runs every registered model whose metadata name matches and whose service is in Manual
        /// mode and configured. Automatic models of that name are left to the session handler, and
        /// with no match nothing runs.
        /// </summary>
        public void RunModel(Session session, IModelMetadata model)
        {
            foreach (var modelPair in registeredModels)
            {
                if (modelPair.Key.Name == model.Name && modelPair.Value.Mode == Mode.Manual && modelPair.Value.Configured)
                {
                    RunModel(session, modelPair.Value, modelPair.Key);
                }
            }
        }

        private static void RunModel(Session session, IModelDataService service, IModelMetadata model)
        {
            Log.Info("DataServiceManager: running model {0}:{1} on session {2}", service.Name, model.Name, session.Key);
            service.RunModel(session, model);
        }

        /// <summary>
        /// Throws ArgumentException when the details lack the Session key, and a value of another
        /// type fails the cast.
        /// </summary>
        private static Session GetSession(Dictionary<string, object> eventDetails)
        {
            object sessionObj;
            if (eventDetails.TryGetValue(SessionEventKey, out sessionObj))
            {
                return (Session)sessionObj;
            }
            throw new ArgumentException("Session event details did not contain session context.");            
        }

        /// <summary>
        /// Factory callback that returns null for identifiers with neither marker or with an
        /// unregistered service name. The model test comes first, so an identifier containing both
        /// markers is handled as a model.
        /// </summary>
        private ParameterDataAccessBase CreatePda(Session session, string identifier)
        {
            ValidationHelper.ValidateForNull(session, "Attempted to create PDA with null session");
            ValidationHelper.ValidateForNull(identifier, "Attempted to create PDA with null Identifier");

            if (DataServiceIdentifierBuilder.IsModel(identifier))
            {
                string modelName;
                double[] modelArgs;
                var sourceParameterIdentifier = DataServiceIdentifierBuilder.DeconstructModelParameterIdentifier(identifier, out modelName, out modelArgs);

                // modelName may not be registered, giving null metadata; null is then returned
                // so the default PDA is used.
                IModelMetadata model = FindModelMetadata(modelName);
                // For Speed:Model=Aero:Gain=2, Speed becomes the summary's name and the full
                // identifier becomes its identifier.
                return model == null ? null : CreatePda(session, sourceParameterIdentifier, identifier, model, modelArgs);
            }
            if (DataServiceIdentifierBuilder.IsTransform(identifier))
            {
                string transformName;
                double[] transformArgs;
                // outputIdentifier receives section 0 of the identifier, and the call below passes
                // it as the source parameter identifier, with the full identifier as the output.
                var outputIdentifier = DataServiceIdentifierBuilder.DeconstructTransformParameterIdentifier(identifier, out transformName, out transformArgs);

                var transform = FindTransformMetadata(transformName);
                return transform == null ? null : CreatePda(session, identifier, outputIdentifier, transform, transformArgs);
            }

            //Not a registered identifier, the default PDA will be used
            return null;
        }

        /// <summary>
        /// Creates the shared instance on the first call, and later calls return that same
        /// instance.
        /// </summary>
        public static DataServiceManager CreateDataServiceManager()
        {
            CheckInitialized();

            if (dataServiceManager == null)
            {
                dataServiceManager = new DataServiceManager(SessionManager.CreateSessionManager());
            }
            return dataServiceManager;
        }

        private static void CheckInitialized()
        {
            if (!InitializedByComposition)
            {
                throw new ApplicationException("SQL Race Composition API has not yet been initialized.");
            }
        }

        /// <summary>
        /// Model metadata is checked before the service. The service is stored by name and then
        /// paired with the metadata, and a duplicate metadata key leaves the first pairing in
        /// place.
        /// </summary>
        public void RegisterService(IModelDataService dataService, IModelMetadata model)
        {
            ValidationHelper.ValidateForNull(model, "Attempted to register model with null metadata");
            RegisterService(dataService);
            registeredModels.TryAdd(model, dataService);
        }

        public void RegisterService(IDataService dataService)
        {
            ValidationHelper.ValidateForNull(dataService, "Attempted to register null data service");
            registeredServices.TryAdd(dataService.Name, dataService);
        }

        /// <summary>
        /// Yields lazily over the concurrent dictionary, which allows registrations during
        /// iteration but need not include them.
        /// </summary>
        public IEnumerable<ITransformMetadata> GetTransforms()
        {
            foreach (var transformPair in registeredTransforms)
            {
                yield return transformPair.Key;
            }
        }

        public IEnumerable<IModelMetadata> GetModels()
        {
            foreach (var modelPair in registeredModels)
            {
                yield return modelPair.Key;
            }
        }

        public IEnumerable<IDataService> GetServices()
        {
            foreach (KeyValuePair<string, IDataService> registeredServicePair in registeredServices)
            {
                yield return registeredServicePair.Value;
            }
        }

        public void RegisterService(ITransformDataService dataService, ITransformMetadata transform)
        {
            ValidationHelper.ValidateForNull(dataService, "Attempted to register transform with null data service");
            ValidationHelper.ValidateForNull(transform, "Attempted to register transform with null data service transform");
            
            RegisterService(dataService);
            registeredTransforms.TryAdd(transform, dataService);
        }

        /// <summary>
        /// Throws when there are fewer values than the transform defines, e.g. one value for
        /// Frequency and Order, while extra values pass. The source parameter must exist in the
        /// session as a Parameter. The summary names the output as source plus the transform's
        /// Suffix and gives it the full identifier.
        /// </summary>
        private ParameterDataAccessBase CreatePda(Session session, string outputParameterIdentifier,
            string sourceParameterIdentifier, ITransformMetadata transform, double[] transformArgs)
        {
            ValidationHelper.ValidateForNull(transformArgs, "Attempted to create transform with null transform arguments");
            
            if (transform.TransformArguments.Count > transformArgs.Length)
            {
                throw new ArgumentException("Not enough arguments have been supplied to create an instance of the transform" + transform.Name);
            }

            var parameter = session.GetParameter(sourceParameterIdentifier) as Parameter;
            ValidationHelper.ValidateForNull(parameter, "Source parameter could not be found in session");

            var registeredTransformMetadata = FindTransformMetadata(transform.Name);
            if (registeredTransformMetadata != null)
            {
                ITransformDataService transformDataService;
                registeredTransforms.TryGetValue(registeredTransformMetadata, out transformDataService);
                if (transformDataService != null)
                {
                    ParameterSummary summary = new ParameterSummary(sourceParameterIdentifier + transform.Suffix, outputParameterIdentifier);                    
                    return transformDataService.CreatePda(session, parameter, summary, transform, transformArgs);

                }
            }

            return null;
        }

        /// <summary>
        /// Applies the same argument-count check as transforms, but looks up no source parameter;
        /// the service builds the PDA from the summary and arguments.
        /// </summary>
        private ParameterDataAccessBase CreatePda(Session session, string outputParameterName, string outputParameterIdentifier,
            IModelMetadata model, double[] modelArgs)
        {
            ValidationHelper.ValidateForNull(modelArgs, "Attempted to create model with null model arguments");
            
            if (model.ModelArguments.Count > modelArgs.Length)
            {
                throw new ArgumentException("Not enough arguments have been supplied to create an instance of the model" + model.Name);
            }

            var registeredModelMetadata = FindModelMetadata(model.Name);
            if (registeredModelMetadata != null)
            {
                IModelDataService modelDataService;
                registeredModels.TryGetValue(registeredModelMetadata, out modelDataService);
                if (modelDataService != null)
                {
                    ParameterSummary summary = new ParameterSummary(outputParameterName, outputParameterIdentifier);
                    return modelDataService.CreatePda(session, summary, model, modelArgs);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first metadata whose Name matches, or null when none does. If two share a
        /// name, which one is found depends on dictionary enumeration order.
        /// </summary>
        private ITransformMetadata FindTransformMetadata(string name)
        {
            foreach (var kvp in registeredTransforms)
            {
                if (kvp.Key.Name == name)
                {
                    return kvp.Key;
                }
            }
            return null;
        }

        private IModelMetadata FindModelMetadata(string name)
        {
            foreach (var kvp in registeredModels)
            {
                if (kvp.Key.Name == name)
                {
                    return kvp.Key;
                }
            }
            return null;
        }

        #region IDataServiceManagerMembers

        public string ConstructParameterIdentifier(string sourceIdentifier, ITransformMetadata transform, double[] transformArgs)
        {
            return DataServiceIdentifierBuilder.ConstructParameterIdentifier(sourceIdentifier, transform, transformArgs);
        }

        public string ConstructParameterIdentifier(string modelOutputParameterIdentifier, IModelMetadata model, double[] modelArgs)
        {
            return DataServiceIdentifierBuilder.ConstructParameterIdentifier(modelOutputParameterIdentifier, model, modelArgs);
        }

        #endregion

        /// <summary>
        /// Stores the caller's list reference as it is, so later changes to that list show in the
        /// dialog.
        /// </summary>
        internal void ConfigureServiceUis(List<IDataServiceSettingsUI> serviceUis)
        {
            dataServiceUis = serviceUis;
        }

        public void ShowDataServicesDialog()
        {
            SettingsManager.ShowSettingsDialog("Data Services", dataServiceUis); 
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed cleanup runs only through Dispose(), and the disposed flag turns repeat calls
        /// into no-ops.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                sessionManager.SessionEventOccurred -= SessionEventOccurredEventHandler;
                foreach (IDisposable registeredDisposable in registeredServices.Values.OfType<IDisposable>())
                {
                    registeredDisposable.SafeDispose();
                }
            }

            disposed = true;
        }

        /// <summary>
        /// Each service starts on its own task, so start-up failures surface inside the task and
        /// are logged by its continuation, not caught by this try block. The session handler is
        /// attached without waiting for the tasks, so a model may run before its service has
        /// finished Initialize.
        /// </summary>
        internal void InitializeRegisteredDataServices()
        {
            foreach (KeyValuePair<string, IDataService> serviceKvp in registeredServices)
            {
                // Per-iteration copy captured by both lambdas below.
                var service = serviceKvp;
                try
                {
                    Task.Factory.StartNew(() => { StartDataService(service.Value); }).ContinueWith(t => Log.Error("Error Starting DataService [{0}]; {1}", service.Key, t.Exception.GetBaseException().Message), TaskContinuationOptions.OnlyOnFaulted);
                }
                catch (Exception ex)
                {
                    Log.Error("Error Starting DataService [{0}]; {1}", service.Key, ex.Message);
                }
            }

            // Calling this method a second time would start every service again and add a second
            // subscription, so each added session would run the automatic models twice.
            sessionManager.SessionEventOccurred += SessionEventOccurredEventHandler;
        }

        /// <summary>
        /// Passes the settings store fetched in the constructor to the service's Initialize, then
        /// logs the Elapsed value read from the timing result after its using block.
        /// </summary>
        private void StartDataService(IDataService dataService)
        {
            ITimingResult timingResult = sqlRaceStopwatch.Time();
            using (timingResult)
            {
                dataService.Initialize(settingsStore);
            }
            Log.Info("Initialized DataService {0} in {1} ms", dataService.Name, timingResult.Elapsed);
        }
    }
}
