/*
 * Declares a monitor over a settable path, with explicit start and stop calls.
 */
namespace PRIDETIX.SqlRace.Domain.Monitoring
{
    public interface IFileMonitor
    {
        string Path { get; set; }
        void StartMonitoring();
        void StopMonitoring();
    }
}
