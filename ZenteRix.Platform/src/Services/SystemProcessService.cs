using System.Diagnostics;
using ZenteRix.Platform.Interfaces;

namespace ZenteRix.Platform.Services
{
    /// <summary>
    /// <see cref="ISystemProcessService"/> through the operating system's shell.
    /// </summary>
    public sealed class SystemProcessService : ISystemProcessService
    {
        public void Start(string fileName)
        {
            Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true })?.Dispose();
        }
    }
}
