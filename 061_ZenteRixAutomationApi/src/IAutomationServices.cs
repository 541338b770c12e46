namespace ZenteRix.Automation.Api
{
    /// <summary>
    /// Base of the in-process automation services that plug-ins register with the
    /// IAutomationServicesRegistry, such as IAlarmsAutomationServices.
    /// </summary>
    public interface IAutomationServices
    {
    }
}
