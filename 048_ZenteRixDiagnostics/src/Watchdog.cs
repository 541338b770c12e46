/*
 * Client-side helpers for a separate watchdog host process that this process talks to over WCF
 * net.tcp on localhost. ConnectToWatchdogServer launches the host executable with auto-close and
 * port arguments, then retries a duplex connection that registers this process's id and diagnostic
 * directories. DisconnectFromWatchdogServer reports a crash dump path and a message before closing
 * the channel. The internal overloads do the same for the listener endpoint but launch nothing.
 * Dumps go through ReserveCrashDumpPath and MiniDumper, and SaveReport gathers a dump, logs and
 * report text into a zip via a temporary folder. Connection, dump and report failures are logged
 * and returned as null, empty or false instead of being thrown.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.ServiceModel;
using ZenteRix.Diagnostics.Internal;
using NLog;
using Process = System.Diagnostics.Process;

namespace ZenteRix.Diagnostics;

public static class Watchdog
{
    /// <summary>
    /// Switch names passed on the host's command line. ConnectToWatchdogServer uses only the short
    /// forms.
    /// </summary>
    public const string ArgumentAutoCloseLong = "autoclose";
    public const char ArgumentAutoCloseShort = 'a';
    public const string ArgumentTcpPortLong = "port";
    public const char ArgumentTcpPortShort = 'p';
    public const int DefaultCrashReportsLimit = 10;
    public const int DefaultTcpPort = 9857;
    public const string WatchdogServiceAddress = "Watchdog";
    public const string WatchdogListenerServiceAddress = "WatchdogListener";

    /// <summary>
    /// With ten attempts, a connection gives up after roughly two seconds of pauses plus the time
    /// spent on each failed call.
    /// </summary>
    const int ConnectionIntervalInMs = 200;
    const string CrashReportFileName = "CrashReport.txt";
    const int MaxConnectionAttempts = 10;
    /// <summary>
    /// CopyFile retries IO failures up to six times with five-second pauses, so one locked file can
    /// hold up a report for about thirty seconds.
    /// </summary>
    const int MaxCopyFileAttempts = 6;
    const int CopyFileIntervalInMs = 5 * 1000;

    // There is a requirement for the host exe (to avoid renaming)
    const string ServiceFileName = "ZenteRix.WatchdogHost.exe";
    const string CrashDumpFileNamePrefix = "CrashDump";
    const string CrashDumpFileExtension = "dmp";
    const string LogsDirectoryName = "Logs";
    const string LogsSearchPattern = "*.txt";
    const string RecorderLogsSearchPattern = "ATLASRecorderLog*.txt";
    const string WerDumpsSearchPattern = "*.dmp";

    /// <summary>
    /// One binding is shared by both client connections, the main service and the listener.
    /// </summary>
    static readonly NetTcpBinding ClientBinding;
    public static readonly Logger Logger = LogManager.GetLogger("WatchdogHostLogger");

    /// <summary>
    /// Timeouts are unlimited so client calls never time out, and the size and buffer limits are
    /// raised to int.MaxValue so large messages are accepted.
    /// </summary>
    static Watchdog()
    {
        // Binding for the watchdog client (first time and listener)
        var binding = new NetTcpBinding
        {
            ReceiveTimeout = TimeSpan.MaxValue,
            SendTimeout = TimeSpan.MaxValue,
            MaxReceivedMessageSize = int.MaxValue,
            MaxBufferSize = int.MaxValue,
            MaxBufferPoolSize = int.MaxValue
        };
        ClientBinding = binding;
    }

    public static IWatchdogService ConnectToWatchdogServer(IWatchdogCallbackService callback, int netTcpPort, string hostName, string logsDirectory, string recorderLogsDirectory, string crashReportDirectory, int crashReportLimit, string werDumpsDirectory)
    {
        // A zero or negative port falls back to the default.
        netTcpPort = netTcpPort > 0 ? netTcpPort : DefaultTcpPort;

        // For port 0 this gives -a -p 9857.
        string args = $"-{ArgumentAutoCloseShort} -{ArgumentTcpPortShort} {netTcpPort}";

        // Start the watchdog service in the background.
        if (!StartProcess(ServiceFileName, args))
        {
            Logger.Log(LogLevel.Error, "Failed to start watchdog process");
            return null;
        }

        // Create the client and attempt to connect to the service.
        try
        {
            // The process id is sent to the host in Connect, together with the host name,
            // directories and report limit.
            int currentProcessId = Process.GetCurrentProcess().Id;
            var factory = new DuplexChannelFactory<IWatchdogService>(new InstanceContext(callback), ClientBinding, new EndpointAddress(GetEndPointAddress(netTcpPort, WatchdogServiceAddress)));
            for (int i = 0; i < MaxConnectionAttempts; ++i)
            {
                // Each attempt uses a fresh channel, since a WCF channel whose call failed cannot
                // be reused. The pauses give the just-launched host time to open its endpoint.
                var channel = factory.CreateChannel();
                try
                {
                    channel.Connect(currentProcessId, hostName, logsDirectory, recorderLogsDirectory, crashReportDirectory, crashReportLimit, werDumpsDirectory);
                    Logger.Log(LogLevel.Info, $"Connected to watchdog on port: {netTcpPort}(tcp)");
                    return channel;
                }
                catch (Exception exp)
                {
                    Logger.Log(LogLevel.Trace, $"{nameof(ConnectToWatchdogServer)} failed: {exp.Message} attempt {i + 1}");
                }

                Thread.Sleep(ConnectionIntervalInMs);
            }
        }
        catch (Exception exp)
        {
            // This outer catch covers failures that happen before any attempt, such as building
            // the factory.
            Logger.Log(LogLevel.Error, exp, "ConnectToWatchdogServer failed: " + exp.Message);
        }

        Logger.Log(LogLevel.Info, "Failed to connect to watchdog");
        return null;
    }

    /// <summary>
    /// The listener is constructed with the port and nothing else.
    /// </summary>
    public static IWatchdogListener CreateListener(int netTcpPort = DefaultTcpPort)
    {
        return new WatchdogListener(netTcpPort);
    }

    public static void DisconnectFromWatchdogServer(IWatchdogService watchdogService, string crashDumpPath, string exceptionMessage)
    {
        // A null service, or one that is not a WCF channel, is ignored.
        if (watchdogService is not ICommunicationObject channel)
        {
            return;
        }

        try
        {
            watchdogService.Disconnect(crashDumpPath, exceptionMessage);
            channel.Close();
        }
        catch (Exception exp)
        {
            Logger.Log(LogLevel.Error, exp, "DisconnectFromWatchdogServer failed: " + exp.Message);
            // Abort is used because closing a channel after a failed call throws and would leave
            // it open.
            channel.Abort();
        }
    }

    /// <summary>
    /// Writes a dump of the calling process into crashDumpDirectory under a timestamped name; a
    /// minimal dump is the default.
    /// </summary>
    public static string GenerateDumpFile(string crashDumpDirectory, bool fullDump = false)
    {
        try
        {
            string crashDumpPath = ReserveCrashDumpPath(crashDumpDirectory);

            if (fullDump)
            {
                MiniDumper.WriteFullMiniDump(crashDumpPath);
            }
            else
            {
                MiniDumper.WriteMinimalMiniDump(crashDumpPath);
            }

            // The path is returned once the writer has run, whatever its bool result. Only an
            // exception leads to the empty string.
            return crashDumpPath;
        }
        catch (Exception exp)
        {
            Logger.Log(LogLevel.Error, exp, "GenerateDumpFile failed: " + exp.Message);
        }
        return string.Empty;
    }

    /// <summary>
    /// Same as the overload above, but for another process, so no exception information is
    /// recorded.
    /// </summary>
    public static string GenerateDumpFile(Process process, string crashDumpDirectory, bool fullDump = false)
    {
        try
        {
            string crashDumpPath = ReserveCrashDumpPath(crashDumpDirectory);

            if (fullDump)
            {
                MiniDumper.WriteFullMiniDump(process, crashDumpPath);
            }
            else
            {
                MiniDumper.WriteMinimalMiniDump(process, crashDumpPath);
            }

            return crashDumpPath;
        }
        catch (Exception exp)
        {
            Logger.Log(LogLevel.Error, exp, "GenerateDumpFile failed: " + exp.Message);
        }
        return string.Empty;
    }

    public static string GenerateFileName(string fileNamePrefix, string extension)
    {
        DateTime now = DateTime.Now;
        // Gives prefix_yyyyMMddHHmmssfff.extension from local time. Two calls in the same
        // millisecond produce the same name.
        return $"{fileNamePrefix}_{now.Year:D04}{now.Month:D02}{now.Day:D02}{now.Hour:D02}{now.Minute:D02}{now.Second:D02}{now.Millisecond:D03}.{extension}";
    }

    public static Uri GetEndPointAddress(int port, string serviceAddress)
    {
        var builder = new UriBuilder("net.tcp", "localhost", port, string.Join("/", new[] { "Atlas10Watchdog", serviceAddress }));
        return builder.Uri;
    }

    /// <summary>
    /// Builds the zip in a fresh GUID-named temporary folder: an optional crash dump, the newest
    /// recent file from werDumpsDirectory, recent log files under Logs, and crashReport saved as
    /// CrashReport.txt.
    /// </summary>
    public static bool SaveReport(string reportZipPath, bool forceOverwrite, DateTime reportTime, string crashDumpPath, string werDumpsDirectory, string logsDirectory, string recorderLogsDirectory, string crashReport)
    {
        string tempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        // Log files must have been written within one day before reportTime.
        var crashDumpDate = reportTime - TimeSpan.FromDays(1);
        // A file from werDumpsDirectory must be newer than one minute before reportTime. With
        // maxFiles 1 and no skipping, only the newest such file is tried, even if its copy fails.
        var werDumpDate = reportTime - TimeSpan.FromMinutes(1);

        try
        {
            // Check if the zip exists so we can avoid overwriting it.
            if (File.Exists(reportZipPath))
            {
                if (!forceOverwrite)
                {
                    // An existing zip is left untouched and false is returned.
                    return false;
                }

                File.Delete(reportZipPath);
            }

            Directory.CreateDirectory(tempDirectory);

            // Copy the crash dump(if any) to the temp directory 
            if (File.Exists(crashDumpPath))
            {
                string crashDumpName = Path.GetFileName(crashDumpPath);
                if (!string.IsNullOrWhiteSpace(crashDumpName))
                {
                    string zipCrashDumpPath = Path.Combine(tempDirectory, crashDumpName);
                    // The result is not checked, so a failed copy just leaves the dump out of the
                    // zip.
                    CopyFile(crashDumpPath, zipCrashDumpPath);
                }
            }

            // Copy the most recent WER dump(if any) to the temp directory
            CopyDirectoryContents(werDumpsDirectory, tempDirectory, WerDumpsSearchPattern, werDumpDate, skipFilesThatFailToCopy: false, maxFiles: 1);

            // Copy all files within the last day of the recorder logs and host logs directories.
            string logsDirectoryName = Path.Combine(tempDirectory, LogsDirectoryName);
            // Both log sources are merged into one Logs folder, which is created only if a file
            // matches. CopyDirectoryContents catches its own errors, so a missing or unreadable
            // log folder does not stop the zip.
            CopyDirectoryContents(logsDirectory, logsDirectoryName, LogsSearchPattern, crashDumpDate);
            CopyDirectoryContents(recorderLogsDirectory, logsDirectoryName, RecorderLogsSearchPattern, crashDumpDate);

            // Create the crash report file
            File.WriteAllText(Path.Combine(tempDirectory, CrashReportFileName), crashReport);

            // Zip up the temp directory into the zip file.
            ZipFile.CreateFromDirectory(tempDirectory, reportZipPath);

            // True only after the zip has been written.
            return true;
        }
        catch (Exception exp)
        {
            Logger.Log(LogLevel.Error, exp, "SaveReport failed: " + exp.Message);
        }
        finally
        {
            // The temporary folder is removed on success and on failure alike. A failed delete is
            // only logged and does not change the result.
            if (Directory.Exists(tempDirectory))
            {
                try
                {
                    Directory.Delete(tempDirectory, true);
                }
                catch (Exception exp)
                {
                    Logger.Log(LogLevel.Error, exp, "SaveReport failed: " + exp.Message);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// UseShellExecute lets exePath be resolved like a shell launch, without requiring a full path.
    /// </summary>
    public static bool StartProcess(string exePath, string arguments = null)
    {
        try
        {
            var info = new ProcessStartInfo(exePath)
            {
                Arguments = arguments ?? string.Empty,
                UseShellExecute = true,
            };
            var process = Process.Start(info);
            if (process != null)
            {
                // Waits until the new process is idle for input. Any exception here, including one
                // from WaitForInputIdle, is logged and gives false even though the process has
                // already started.
                process.WaitForInputIdle();
                return true;
            }
        }
        catch (Exception exp)
        {
            Logger.Log(LogLevel.Error, exp, "StartProcess failed: " + exp.Message);
        }

        return false;
    }

    /// <summary>
    /// Connects to the listener endpoint of a host that must already be running, since nothing is
    /// launched here. It uses the same retry scheme as the public overload.
    /// </summary>
    internal static IWatchdogListenerService ConnectToWatchdogServer(int netTcpPort, IWatchdogListenerCallbackService callback)
    {
        // Create the client and attempt to connect to the service.
        try
        {
            var factory = new DuplexChannelFactory<IWatchdogListenerService>(new InstanceContext(callback), ClientBinding, new EndpointAddress(GetEndPointAddress(netTcpPort, WatchdogListenerServiceAddress)));
            for (int i = 0; i < MaxConnectionAttempts; ++i)
            {
                var channel = factory.CreateChannel();
                try
                {
                    channel.StartListener();
                    Logger.Log(LogLevel.Info, "Connected to watchdog");
                    return channel;
                }
                catch (Exception exp)
                {
                    Logger.Log(LogLevel.Trace, $"{nameof(ConnectToWatchdogServer)} failed: {exp.Message} attempt {i + 1}");
                }

                Thread.Sleep(ConnectionIntervalInMs);
            }
        }
        catch (Exception exp)
        {
            Logger.Log(LogLevel.Error, exp, "ConnectToWatchdogServer failed: " + exp.Message);
        }

        Logger.Log(LogLevel.Info, "Failed to connect to watchdog");
        return null;
    }

    /// <summary>
    /// Stops the listener before closing the channel, and aborts the channel if either step throws.
    /// </summary>
    internal static void DisconnectFromWatchdogServer(IWatchdogListenerService watchdogService)
    {
        if (watchdogService is not ICommunicationObject channel)
        {
            return;
        }

        try
        {
            watchdogService.StopListener();
            channel.Close();
        }
        catch (Exception exp)
        {
            Logger.Log(LogLevel.Error, exp, "DisconnectFromWatchdogServer failed: " + exp.Message);
            channel.Abort();
        }
    }

    /// <summary>
    /// Copies matching files newest first, then recurses into subdirectories under matching target
    /// paths. maxFiles is passed by ref, so one budget is shared across the whole tree.
    /// </summary>
    static void CopyDirectory(string sourceDirectory, string targetDirectory, string sourceSearchPattern, DateTime? onlyAfter, bool byCreationDate, bool skipFilesThatFailToCopy, ref int maxFiles)
    {
        // This check also ends deeper recursion once the shared budget reaches zero.
        if (string.IsNullOrEmpty(sourceDirectory) || !Directory.Exists(sourceDirectory) || maxFiles <= 0)
        {
            return;
        }

        var source = new DirectoryInfo(sourceDirectory);
        // Get files by last write date(default)
        // Avoid enumerating each file multiple times by projecting each return value.
        var files = !byCreationDate
            ? source.GetFiles(sourceSearchPattern).Where(f => !onlyAfter.HasValue || f.LastWriteTime > onlyAfter.Value).OrderByDescending(f => f.LastWriteTime).Select(f => f.FullName)
            : source.GetFiles(sourceSearchPattern).Where(f => !onlyAfter.HasValue || f.CreationTime > onlyAfter.Value).OrderByDescending(f => f.CreationTime).Select(f => f.FullName);
        // Lazily create the target directory only when the first file is about to be copied.

        bool targetDirectoryExists = false;
        // Sorting newest first means a small maxFiles keeps the most recent files. The date filter
        // is strict, so a file stamped exactly at onlyAfter is excluded.
        foreach (string file in files)
        {
            string filename = Path.GetFileName(file);
            if (!string.IsNullOrEmpty(filename))
            {
                // The target folder is created only when a file is actually about to be copied, so
                // empty sources leave no empty folders.
                if (!targetDirectoryExists)
                {
                    if (!Directory.Exists(targetDirectory))
                    {
                        Directory.CreateDirectory(targetDirectory);
                    }
                    targetDirectoryExists = true;
                }

                string targetPath = Path.Combine(targetDirectory, filename);
                // A failed copy still uses up the budget when skipFilesThatFailToCopy is false.
                // With maxFiles 1, that means only one file is ever tried.
                if (CopyFile(file, targetPath) || !skipFilesThatFailToCopy)
                {
                    if (--maxFiles == 0)
                    {
                        return;
                    }
                }
            }
        }

        // Recursively copy subdirectories(up to a limit).
        foreach (var sourceSubdirectory in source.GetDirectories())
        {
            string directoryName = Path.GetFileName(sourceSubdirectory.Name);
            if (!string.IsNullOrEmpty(directoryName))
            {
                string subDirectory = Path.Combine(targetDirectory, directoryName);
                // Each level's own files come before its subdirectories, so ordering is newest
                // first only within one folder, not across the tree.
                CopyDirectory(sourceSubdirectory.FullName, subDirectory, sourceSearchPattern, onlyAfter, byCreationDate, skipFilesThatFailToCopy, ref maxFiles);
            }
        }
    }

    /// <summary>
    /// Exceptions from enumeration or folder creation are logged here and reported as false, so
    /// callers can go on with other sources.
    /// </summary>
    static bool CopyDirectoryContents(string sourceDirectory, string targetParentDirectory, string sourceSearchPattern = "*", DateTime? onlyAfter = null, bool byCreationDate = false, bool skipFilesThatFailToCopy = true, int maxFiles = int.MaxValue)
    {
        try
        {
            CopyDirectory(sourceDirectory, targetParentDirectory, sourceSearchPattern, onlyAfter, byCreationDate, skipFilesThatFailToCopy, ref maxFiles);
            return true;
        }
        catch (Exception exp)
        {
            Logger.Log(LogLevel.Error, exp, "CopyDirectoryContents failed: " + exp.Message);
        }

        return false;
    }

    /// <summary>
    /// File.Copy is called without overwrite. IOException is retried because another process may
    /// still hold the file open for writing.
    /// </summary>
    static bool CopyFile(string crashDumpPath, string zipCrashDumpPath)
    {
        for (int i = 0; i < MaxCopyFileAttempts; ++i)
        {
            try
            {
                File.Copy(crashDumpPath, zipCrashDumpPath);
                return true;
            }
            catch (IOException exp)  // This could be due to the fact that another process is writing to the file being copied.
            {
                Logger.Log(LogLevel.Trace, $"{nameof(CopyFile)} failed: {exp.Message} attempt {i + 1}");
                Thread.Sleep(CopyFileIntervalInMs);
            }
            catch (Exception exp)
            {
                // Other exceptions, such as access denied, stop the retries at once.
                Logger.Log(LogLevel.Error, exp, "CopyFile failed: " + exp.Message);
                break;
            }
        }

        return false;
    }

    /// <summary>
    /// Creates the folder if needed and deletes any file with the generated name, so the dump
    /// writer starts from a new file.
    /// </summary>
    static string ReserveCrashDumpPath(string crashDumpDirectory)
    {
        Directory.CreateDirectory(crashDumpDirectory);

        string crashDumpFileName = GenerateFileName(CrashDumpFileNamePrefix, CrashDumpFileExtension);

        string crashDumpPath = Path.Combine(crashDumpDirectory, crashDumpFileName);
        if (File.Exists(crashDumpPath))
        {
            File.Delete(crashDumpPath);
        }

        return crashDumpPath;
    }
}
