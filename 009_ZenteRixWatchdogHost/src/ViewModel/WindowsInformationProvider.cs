using System;
using System.Runtime.InteropServices;
using System.Text;

using ZenteRix.Diagnostics.Tracer;

namespace ZenteRix.WatchdogHost.ViewModel
{
    /// <summary>
    /// Describes the computer the watched process runs on, as a titled section of "Name: value"
    /// lines for the crash report.
    /// </summary>
    internal static class WindowsInformationProvider
    {
        public static string GetComputerDetails()
        {
            var report = new StringBuilder();
            ReportWriter.AppendTitle(report, "Computer");
            ReportWriter.AppendProperty(report, "Machine Name", Environment.MachineName);
            ReportWriter.AppendProperty(report, "User Name", Environment.UserName);
            ReportWriter.AppendProperty(report, "Operating System", RuntimeInformation.OSDescription);
            ReportWriter.AppendProperty(report, "OS Version", Environment.OSVersion.VersionString);
            ReportWriter.AppendProperty(report, "OS Architecture", RuntimeInformation.OSArchitecture);
            ReportWriter.AppendProperty(report, "Processor Count", Environment.ProcessorCount);
            // This is the memory the GC treats as available to the process. Under a container or
            // job limit it can be lower than the installed RAM.
            ReportWriter.AppendProperty(report, "Physical Memory", ReportWriter.GetSizeReadable(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes));
            // TickCount64 counts milliseconds since system start and does not wrap after about
            // 49.7 days as the 32-bit TickCount does.
            ReportWriter.AppendProperty(report, "System Up Time", TimeSpan.FromMilliseconds(Environment.TickCount64));
            ReportWriter.AppendProperty(report, "Framework", RuntimeInformation.FrameworkDescription);
            return report.ToString();
        }
    }
}
