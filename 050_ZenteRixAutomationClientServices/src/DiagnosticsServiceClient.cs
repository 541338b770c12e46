/*
 * Client for starting and stopping memory and performance profiling and taking memory snapshots.
 * Unlike its sibling clients it carries no COM attributes. Each method is one direct proxy call
 * whose exceptions reach the caller.
 */
namespace ZenteRix.Automation.Client.Services
{
    using Api;
    using Api.Models;

    using Interface;

    public sealed class DiagnosticsServiceClient :
        AutomationServiceClientNoCallbackBase<DiagnosticsServiceClient, IDiagnosticsService>
    {
        #region Public Methods (6)

        /// <summary>
        /// Opens the channel on first use, like every other member here.
        /// </summary>
        public DiagnosticProfilingSettings GetProfilingSettings() { return AutomationService.GetProfilingSettings(); }

        public void StartMemoryProfiling() { AutomationService.StartMemoryProfiling(); }

        public void StartPerformanceProfiling() { AutomationService.StartPerformanceProfiling(); }

        public void StopMemoryProfiling() { AutomationService.StopMemoryProfiling(); }

        public void StopPerformanceProfiling() { AutomationService.StopPerformanceProfiling(); }

        public void TakeMemorySnapshot() { AutomationService.TakeMemorySnapshot(); }

        #endregion Public Methods
    }
}
