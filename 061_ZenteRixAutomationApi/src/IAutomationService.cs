namespace ZenteRix.Automation.Api
{
    /// <summary>
    /// Base of every automation service contract; a contract's endpoint address comes from its
    /// AutomationServiceAttribute.
    /// </summary>
    public interface IAutomationService
    {
    }
}
