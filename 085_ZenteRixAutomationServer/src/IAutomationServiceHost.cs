/*
 * Declares three logging entry points, for errors, information and trace messages.
 */
namespace ZenteRix.Automation.Server
{
    public interface IAutomationServiceHost
    {
        void LogError(string message);

        void LogInfo(string message);

        void LogTrace(string message);
    }
}
