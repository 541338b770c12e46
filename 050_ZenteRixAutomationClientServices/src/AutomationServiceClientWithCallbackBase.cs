/*
 * Base for duplex clients: every new proxy is opened together with the callback object the
 * subclass supplies, through AutomationClient's duplex Connect.
 */
namespace ZenteRix.Automation.Client.Services
{
    public abstract class AutomationServiceClientWithCallbackBase<TAutomationService, TAutomationCallbackService> :  AutomationServiceClientBase<TAutomationService> where TAutomationService : class {
        /// <summary>
        /// Called once per channel creation, so the subclass decides whether callback instances are
        /// reused.
        /// </summary>
        protected abstract TAutomationCallbackService GetAutomationCallbackService();

        protected override TAutomationService GetAutomationService() {
            return AutomationClient.Connect<TAutomationService, TAutomationCallbackService>(GetAutomationCallbackService());
        }
    }
}
