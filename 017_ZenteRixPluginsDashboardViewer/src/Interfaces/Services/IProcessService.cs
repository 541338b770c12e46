/*
 * Contract that launches an executable with an argument string and returns a success flag.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services
{
    internal interface IProcessService
    {
        bool LaunchProcess(string executablePath, string arguments);
    }
}
