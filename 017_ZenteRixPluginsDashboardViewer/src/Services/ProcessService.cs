/*
 * Runs an external program with no window and its output redirected, waits up to 60 seconds for
 * it, and reports success only when it exits with code zero. Start failures and unreadable exit
 * codes count as failure.
 */
using System;
using System.Diagnostics;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services;

namespace ZenteRix.Plugins.Dashboard.Viewer.Services
{
    internal sealed class ProcessService : IProcessService
    {
        private const int ProcessExitTimeoutSeconds = 60;
        private readonly ILogger logger;

        public ProcessService(ILogger logger)
        {
            this.logger = logger;
        }

        public bool LaunchProcess(string executablePath, string arguments)
        {
            // Shell execution is off because output redirection needs it off.
            var startInfo = new ProcessStartInfo(executablePath, arguments)
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };

            logger.Debug("Launching process: {0} with arguments: {1}", executablePath, arguments);
            Process process = Process.Start(startInfo);
            if (process == null)
            {
                return false;
            }
            // Starts reading the redirected output in the background so the child is not blocked
            // writing to a full pipe; the lines are not handled.
            process.BeginOutputReadLine();
            // 60 seconds is 60000 ms; if the process has not exited by then, reading ExitCode
            // below throws and the catch returns false.
            process.WaitForExit((int)TimeSpan.FromSeconds(ProcessExitTimeoutSeconds).TotalMilliseconds);
            try
            {
                var processExitCode = process.ExitCode;
                // Any non-zero exit code counts as failure; only zero is reported
                // as success.
                if (processExitCode != 0)
                {
                    logger.Error("Process ({0})) returned an error ({1})", executablePath, processExitCode);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                logger.Error("Error getting exit code, the process has probably hung.", e);
                return false;
            }
        }
    }
}
