/*
 * Hands out the implementation of one automation service contract type.
 */
namespace ZenteRix.Automation.Api
{
    public interface IAutomationServiceProvider<TAutomationServiceInterface>
        where TAutomationServiceInterface : IAutomationService
    {
        TAutomationServiceInterface GetImplementation();
    }
}
