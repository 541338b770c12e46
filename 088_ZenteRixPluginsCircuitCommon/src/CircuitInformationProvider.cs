/*
 * Works out which stored circuit applies to a composite session and caches the answer per session
 * key. A resolution name of Global is replaced by the configured global circuit. The name Auto
 * then reads the session's location parameter, turns its first sample into text and matches that
 * text against circuit names. Any other name must equal a circuit's DisplayName exactly. Session
 * summaries have a separate lookup through their Circuit property. When a saved configuration
 * changes any of three watched settings, the cache is emptied, the new values are stored and
 * listeners are told.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Platform.Properties;
using SELNEVO.Core;
using PlatformResources = ZenteRix.Platform.Properties.PlatformResources;

namespace ZenteRix.Plugins.Circuit.Common
{
    public class CircuitInformationProvider : ICircuitInformationProvider
    {
        /// <summary>
        /// Raised only by ClearCache, with an empty session key and no circuit data.
        /// </summary>
        public event EventHandler<CircuitInformationEventArgs> CircuitInformationRefreshed;
        /// <summary>
        /// Raised when auto resolution finds that the location parameter's first sample is not a
        /// data sample.
        /// </summary>
        public event EventHandler CircuitInformationUnresolved;
        /// <summary>
        /// Raised after a configuration save changed at least one watched setting, once the new
        /// values are stored.
        /// </summary>
        public event EventHandler CircuitInformationReset;

        /// <summary>
        /// Compared with == against the resolved display name, so only this exact spelling selects
        /// location-based resolution.
        /// </summary>
        public const string AutoCircuitName = "Auto";
        /// <summary>
        /// Returned when the first location sample is not a data sample, so callers can tell
        /// missing data apart from a failed lookup, which gives null.
        /// </summary>
        private const string UndefinedCircuitName = "Undefined";


        private string eosReferenceParameter;
        private string locationParameterName;
        private string globalCircuitDefinition;
        public static string GlobalCircuitResolutionMode => "Global";

        /// <summary>
        /// Filled by both the auto and manual paths and emptied by ClearCache, Reset and
        /// configuration changes. The session summary path neither reads nor fills it.
        /// </summary>
        private readonly ConcurrentDictionary<CompositeSessionKey, CircuitData> cachedCircuits =
            new ConcurrentDictionary<CompositeSessionKey, CircuitData>();
        private readonly ICircuitService circuitService;
        private readonly IConfigurationService configurationService;
        private readonly IPdaService pdaService;
        private readonly ILogger logger;

        public CircuitInformationProvider(IConfigurationService configurationService,
            ICircuitService circuitService, IPdaService pdaService, ILogger logger)
        {
            this.circuitService = circuitService;
            this.configurationService = configurationService;
            this.pdaService = pdaService;
            this.logger = logger;
            // The handler compares freshly read values with the three fields set below.
            this.configurationService.ConfigurationSaved += HandleConfigurationServiceConfigurationSaved;
            this.configurationService.TryGetStringValue(
                "Plugins",
                PlatformResources.CircuitDisplay,
                PlatformResources.ConfigurationCircuitsLocationParameter,
                out locationParameterName);
            this.configurationService.TryGetStringValue(
                "Plugins",
                PlatformResources.CircuitDisplay,
                PlatformResources.ConfigurationGlobalCircuit,
                out globalCircuitDefinition);
            this.configurationService.TryGetStringValue(
                "Plugins",
                PlatformResources.CircuitDisplay,
                PlatformResources.ConfigurationCircuitsEosParameter,
                out eosReferenceParameter);
        }

        /// <summary>
        /// Differs from Reset only in raising CircuitInformationRefreshed afterwards.
        /// </summary>
        public void ClearCache()
        {
            cachedCircuits.Clear();
            CircuitInformationRefreshed?.Invoke(this, new CircuitInformationEventArgs(CompositeSessionKey.Empty, null));
        }

        public void Reset()
        {
            cachedCircuits?.Clear();
        }

        /// <summary>
        /// A cached entry for the session key is returned whatever circuitResolutionName is passed,
        /// until the cache is emptied. errors must not be null when the controller is null, because
        /// the error is added to it directly.
        /// </summary>
        public bool TryGetCircuitForCompositeSession(ICompositeSessionController compositeSessionController,
            string circuitResolutionName, out CircuitData circuit, ref IList<CircuitResolutionErrors> errors)
        {
            if (compositeSessionController == null)
            {
                circuit = null;
                errors.Add(CircuitResolutionErrors.NoSessionController);
                return false;
            }

            // If we've already computed the circuit, reuse it.
            if (cachedCircuits.TryGetValue(compositeSessionController.Key, out circuit))
            {
                return true;
            }

            // For example, Global with the global setting Auto takes the location path; any other
            // name goes to the manual path unchanged.
            var displayName = (circuitResolutionName == GlobalCircuitResolutionMode)
                ? globalCircuitDefinition
                : circuitResolutionName;

            circuit = displayName == AutoCircuitName
                ? ResolveAutoCircuitForLocationParameter(compositeSessionController, errors)
                : ResolveManualCircuit(displayName, compositeSessionController.Key, errors);

            return circuit != null;
        }

        /// <summary>
        /// Works on names only: it neither reads nor fills the cache and reports no errors. A
        /// manual name is returned as given, even if no circuit has that DisplayName.
        /// </summary>
        public bool TryGetCircuitNameForCompositeSession(ICompositeSessionController compositeSessionController,
            string circuitResolutionName, out string circuitName)
        {
            var displayName = (circuitResolutionName == GlobalCircuitResolutionMode)
                ? globalCircuitDefinition
                : circuitResolutionName;

            circuitName = displayName == AutoCircuitName
                ? ResolveAutoCircuitNameForLocationParameter(compositeSessionController)
                : displayName;

            return circuitName != null;
        }

        //Directly get the circuit name from the specified circuit location parameter
        private string ResolveAutoCircuitNameForLocationParameter(ICompositeSessionController compositeSessionController, [CanBeNull] IList<CircuitResolutionErrors> errors = null)
        {
            // Get the parameter of interest.
            if (!TryGetCircuitLocationParameter(compositeSessionController, out var locationParameter))
            {
                // errors is null when this is called from the name-only path, hence the
                // null-conditional.
                errors?.Add(CircuitResolutionErrors.NoSessionLocationParameter);
                return null;
            }

            // Only the first sample between the session's start and end times counts. The result
            // is null for a missing parameter, no samples, a missing or non-text conversion, or
            // any exception. It is Undefined when that sample is not data, and otherwise the text
            // the conversion gives.
            try
            {
                // Get the value of the location parameter, to search for the corresponding circuit.
                var pda = pdaService.GetCompositePda(compositeSessionController.Key, locationParameter.Identifier);
                var locationValues = pda?.GetSamples(DerivedValueNotation.ValueNotation, 
                    compositeSessionController.StartTime, compositeSessionController.EndTime);
                if (locationValues == null)
                {
                    return null;
                }

                if (locationParameter.Conversion == null)
                {
                    return null;
                }

                // This will hit meet the TextConversion requirement.
                if (!locationParameter.Conversion.IsTextConversion)
                {
                    logger.Error($"Circuit Map Lookup '{locationParameter.Identifier}': must have a TextConversion");
                    return null;
                }

                // Any status other than Sample gives Undefined, which the auto path turns into
                // CircuitInformationUnresolved instead of an error entry.
                if (locationValues.DataStatus[0] != DataStatusType.Sample)
                {
                    logger.Trace($"Circuit Map Lookup '{locationParameter.Identifier}': No data available - {locationValues.DataStatus[0]}");
                    return UndefinedCircuitName;
                }

                ((ITextConversion)locationParameter.Conversion).TryLookupText(locationValues.Data[0], out var locationValue);
                // The bool result of the lookup above is ignored, so whatever text it puts out is
                // logged and returned even when no entry matched.
                logger.Information($"Circuit Map Lookup '{locationParameter.Identifier}': '{locationValue}'");

                return locationValue;
            }
            catch (Exception e)
            {
                logger.Error("Unable to resolve auto circuit name", e);
                return null;
            }
        }

        /// <summary>
        /// An empty name stops here, with only the errors added while reading it. Undefined raises
        /// CircuitInformationUnresolved without an error entry. A match is cached under the session
        /// key, and no match adds NoMatchingSessionCircuits.
        /// </summary>
        private CircuitData ResolveAutoCircuitForLocationParameter(ICompositeSessionController compositeSessionController,
            IList<CircuitResolutionErrors> errors)
        {
            CircuitData circuit = null;

            var locationValue = ResolveAutoCircuitNameForLocationParameter(compositeSessionController, errors);

            if (string.IsNullOrEmpty(locationValue))
            {
                return null;
            }

            if (locationValue == UndefinedCircuitName)
            {
                CircuitInformationUnresolved?.Invoke(this, EventArgs.Empty);
                return null;
            }

            circuit = LookupCircuitData(locationValue);
            if (circuit != null)
            {
                
                // AddOrUpdate replaces any entry that another thread stored for this key in the
                // meantime.
                cachedCircuits.AddOrUpdate(compositeSessionController.Key, circuit,
                    (key, oldValue) => circuit);
            }
            else
            {
                errors.Add(CircuitResolutionErrors.NoMatchingSessionCircuits);
            }

            return circuit;
        }

        /// <summary>
        /// Despite the parameter name, this serves every non-auto name. The name must equal
        /// DisplayName exactly, including type and timestamp, as in Ring (A10, &lt;time&gt;).
        /// </summary>
        private CircuitData ResolveManualCircuit(string globalCircuitConfiguration, CompositeSessionKey compositeSessionKey,
            IList<CircuitResolutionErrors> errors)
        {
            var circuit = circuitService.GetCircuits().FirstOrDefault(c => c.DisplayName == globalCircuitConfiguration);
            if (circuit == null)
            {
                errors.Add(CircuitResolutionErrors.NoMatchingSessionCircuits);
                return null;
            }
            
            cachedCircuits.AddOrUpdate(compositeSessionKey, circuit, (key, oldValue) => circuit);

            return circuit;
        }

        /// <summary>
        /// Parameter names match ignoring case; null Parameters or an unset setting gives false.
        /// </summary>
        private bool TryGetCircuitLocationParameter(ICompositeSessionController compositeSessionController,
            out IParameter locationParameter)
        {
            locationParameter = compositeSessionController.Parameters
                ?.FirstOrDefault(x => x.Name.Equals(locationParameterName, StringComparison.OrdinalIgnoreCase));

            return locationParameter != null;
        }

        /// <summary>
        /// Reads the Circuit summary property of the first session controller only and uses the
        /// same name matching as auto resolution, without caching. NoSessionController is added at
        /// most once, but NoMatchingSessionSummaryCircuits is added on every failed call.
        /// </summary>
        public bool TryGetCircuitForSessionSummary(ICompositeSessionController compositeSessionController,
            out CircuitData circuit, ref IList<CircuitResolutionErrors> errors)
        {
            circuit = null;

            var firstSessionController = compositeSessionController?.SessionControllers.FirstOrDefault();
            if (firstSessionController == null)
            {
                if (!errors.Contains(CircuitResolutionErrors.NoSessionController))
                    errors.Add(CircuitResolutionErrors.NoSessionController);

                return false;
            }

            // A missing property leaves circuitString null, which Convert.ToString turns into an
            // empty string, so no lookup runs.
            firstSessionController.SessionSummary.Properties.TryGetValue("Circuit", out var circuitString);
            var circuitName = Convert.ToString(circuitString);

            if (!string.IsNullOrEmpty(circuitName))
            {
                circuit = LookupCircuitData(circuitName);
            }

            if (circuit == null)
                errors.Add(CircuitResolutionErrors.NoMatchingSessionSummaryCircuits);

            return circuit != null;
        }

        public string GlobalCircuitDefinition => globalCircuitDefinition;

        public string EosReferenceParameter => eosReferenceParameter;

        /// <summary>
        /// Unchanged settings end here with no event. Otherwise Reset runs before the fields change
        /// and the event fires afterwards, so listeners see an empty cache and the new settings.
        /// </summary>
        private void HandleConfigurationServiceConfigurationSaved(object sender, EventArgs e)
        {
            configurationService.TryGetStringValue(
                "Plugins",
                PlatformResources.CircuitDisplay,
                PlatformResources.ConfigurationCircuitsLocationParameter,
                out var currentLocationParameterName);

            configurationService.TryGetStringValue(
                "Plugins",
                PlatformResources.CircuitDisplay,
                Platform.Properties.PlatformResources.ConfigurationGlobalCircuit,
                out var currentGlobalCircuitDefinition);

            configurationService.TryGetStringValue(
                "Plugins",
                PlatformResources.CircuitDisplay,
                Platform.Properties.PlatformResources.ConfigurationCircuitsEosParameter,
                out var currentEosReferenceParameter);

            if (locationParameterName == currentLocationParameterName
                && globalCircuitDefinition == currentGlobalCircuitDefinition
                && eosReferenceParameter == currentEosReferenceParameter)
            {
                return;
            }

            Reset();

            locationParameterName = currentLocationParameterName;
            globalCircuitDefinition = currentGlobalCircuitDefinition;
            eosReferenceParameter = currentEosReferenceParameter;

            CircuitInformationReset?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Auto has no file and gives null, as does a display name that no circuit matches exactly.
        /// </summary>
        public string GetCircuitPathByDisplayName(string circuitDisplayName)
        {
            if (circuitDisplayName == AutoCircuitName)
            {
                return null;
            }

            return circuitService.GetCircuits().FirstOrDefault(c => c.DisplayName == circuitDisplayName)?.File;
        }

        /// <summary>
        /// Matches substrings ignoring case and prefers the newest TimeStamp. For example, ring
        /// matches both Ring and Ring North, and the one written last wins. Null or empty names
        /// give null.
        /// </summary>
        private CircuitData LookupCircuitData(string circuitName)
        {
            CircuitData circuit = null;
            if (!string.IsNullOrEmpty(circuitName))
            {
                circuit = circuitService.GetCircuits()
                    .Where(x => x.Name.Contains(circuitName, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(x => x.TimeStamp).FirstOrDefault();
            }

            return circuit;
        }
    }
}
