/*
 * Forwards update-loop statistics operations straight to the no-callback automation service. It
 * reads and resets the statistics, and pauses, resumes, steps or resets a single updateable chosen
 * by instance Guid, or resets all of them.
 */
using System;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services
{
    public class UpdateLoopStatisticsServiceClient : AutomationServiceClientNoCallbackBase<UpdateLoopStatisticsServiceClient, IUpdateLoopStatisticsService>
    {
        public UpdateLoopStatistics Get()
        {
            // Returns the service result as it is, and exceptions from the call are not caught
            // here.
            return AutomationService.Get();
        }

        /* ---------------------------------------------------------------- */

        public void PauseUpdateable(Guid instanceId)
        {
            // The instance Guid is passed through with no check in this class.
            AutomationService.PauseUpdateable(instanceId);
        }

        /* ---------------------------------------------------------------- */

        public void Reset()
        {
            AutomationService.Reset();
        }

        /* ---------------------------------------------------------------- */

        public void ResetAllUpdateables()
        {
            AutomationService.ResetAllUpdateables();
        }

        /* ---------------------------------------------------------------- */

        public void ResetUpdateable(Guid instanceId)
        {
            AutomationService.ResetUpdateable(instanceId);
        }

        /* ---------------------------------------------------------------- */

        public void ResumeUpdateable(Guid instanceId)
        {
            AutomationService.ResumeUpdateable(instanceId);
        }

        /* ---------------------------------------------------------------- */

        public void StepUpdateable(Guid instanceId)
        {
            // Step, pause, resume and reset take the same instance Guid, and this client keeps no
            // state between those calls.
            AutomationService.StepUpdateable(instanceId);
        }
    }
}
