/*
 * Parses the host's startup arguments into switches and values, records each problem as a message
 * and an accumulated exit code, and carries out the one actionable request, which imports a
 * configuration bundle. SetArgs must be called first: it joins the raw arguments, runs the lazy
 * InterpretArgs iterator to build the Arguments dictionary, then has ValidateArgs check the
 * enforced-config profile. ExecuteCommandLineRequests comes after that and does nothing once any
 * error has been logged. The derived properties all read Arguments and Messages, so their answers
 * change as messages are added, including the success message from the import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Host.Interfaces;
using ZenteRix.Host.Properties;
using ZenteRix.Plugins.ConfigurationManagement.Interfaces;

namespace ZenteRix.Host
{
    public class CommandLineInterface : ICommandLineInterface
    {
        private readonly IComponentResolver container;
        private readonly ILogger logger;

        public CommandLineInterface(ILogger logger, IComponentResolver container)
        {
            this.logger = logger;
            this.container = container;
        }

        public Dictionary<string, string> Arguments { get; private set; } = new Dictionary<string, string>();
        public string CommandLine { get; private set; }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so help alone is enough to show the output, while
        /// messages are shown only when no-prompt is not in effect.
        /// </summary>
        public bool DisplayToUser => OptionShowHelp || HasMessages && !OptionNoPrompt;

        public (string sourceFolder, string profileName) EnforcedConfig
        {
            get
            {
                if (!EnforcedConfigRequested)
                {
                    return (null, null);
                }

                // The switch was split at its first colon only, so "-ENFORCECONFIG:D:\cfg,Race"
                // reaches here as "D:\cfg,Race" and gives folder "D:\cfg" and profile "Race".
                // ",Race" gives a null folder, while "D:\cfg" or "a,b,c" give a null profile,
                // which ValidateArgs reports.
                var parts = Arguments[ArgumentEnforceConfigString].Split(',');
                var sourceFolder = parts[0].Length > 0 ? parts[0] : null;
                var profileName = parts.Length != 2 ? null : parts[1];
                return (sourceFolder, profileName);
            }
        }

        /// <summary>
        /// Any message turns this off, not only errors. That includes the success message added by
        /// EnforceConfig, after which EnforcedConfig returns (null, null).
        /// </summary>
        public bool EnforcedConfigRequested => !HasMessages &&
                                               Arguments.ContainsKey(ArgumentEnforceConfigString);

        public ProgramExitCode ExitCode { get; internal set; }

        /// <summary>
        /// Depends only on the switch being present, not on whether the import succeeded.
        /// </summary>
        public bool ExitRequired => OptionExitOnComplete;

        private bool HasArguments => Arguments.Count > 0;

        public bool HasError { get; private set; }

        public bool HasMessages => Messages.Any();
        public List<string> Messages { get; private set; } = new List<string>();

        /// <summary>
        /// Counts only the arguments that survived parsing, so "-W:x" together with an invalid
        /// switch still counts as workbook-only and suppresses the prompt.
        /// </summary>
        private bool HasOnlyWorkbookLoad => Arguments.Count == 1 && Arguments.ContainsKey(ArgumentWorkbookToLoadString);

        private bool OptionExitOnComplete => Arguments.ContainsKey(ArgumentEnforceConfigString);

        private bool OptionNoPrompt
            => Arguments.ContainsKey(OptionNoPromptString) ||
               HasOnlyWorkbookLoad;

        public bool OptionShowHelp => Arguments.ContainsKey(OptionShowHelpString);
        public string OptionTest { get; private set; }
        public bool OptionTestMode => Arguments.ContainsKey(OptionTestModeString);

        public string WorkbookToLoad { get; private set; }

        public void ExecuteCommandLineRequests()
        {
            if (HasError)
            {
                return;
            }

            if (EnforcedConfigRequested)
            {
                EnforceConfig();
            }
        }

        /// <summary>
        /// Each call adds a message and ORs its code into ExitCode, so several failure kinds can be
        /// set together, and HasError never returns to false.
        /// </summary>
        public void LogError(
            string s,
            ProgramExitCode code)
        {
            logger.Error("CLI -> " + s);
            Messages.Add(s);
            HasError = true;
            ExitCode |= code;
        }

        public bool SetArgs(
            string[] args)
        {
            // Any earlier successful call has set CommandLine, even for an empty array where Join
            // gives "", so only the first call parses. A null array throws at args.Length.
            if (CommandLine != null)
            {
                LogError("Cannot set arguments twice on CommandLineInterface - ignoring", ProgramExitCode.BadArgument);
                return false;
            }

            // A single argument that begins with the current directory path, compared
            // case-insensitively, is rejected. CommandLine is then left null, so a later call can
            // still parse.
            if (args.Length == 1 &&
                args[0].StartsWith(System.IO.Directory.GetCurrentDirectory(), StringComparison.CurrentCultureIgnoreCase))
            {
                LogError("Invalid input arguments: " + args[0], ProgramExitCode.BadArgument);
                return false;
            }

            CommandLine = string.Join(" ", args);
            // A repeated switch such as -W is reported as a message and its first value is kept.
            var parsed = new Dictionary<string, string>();
            // Enumerating here is what runs InterpretArgs, along with its LogError calls and the
            // WorkbookToLoad assignment. An invalid switch yields nothing and never reaches the
            // dictionary.
            foreach (var (key, value) in InterpretArgs(args))
            {
                if (parsed.ContainsKey(key))
                {
                    LogError("duplicate argument: '" + key + "'", ProgramExitCode.BadArgument);
                }
                else
                {
                    parsed.Add(key, value);
                }
            }

            Arguments = parsed;
            // Runs after Arguments is set because it reads EnforcedConfig. It has no effect when
            // parsing already produced a message, since EnforcedConfigRequested is then false.
            ValidateArgs();

            return true;
        }

        /// <summary>
        /// Resolves the factory and every service from the container on each call, so all of them
        /// must be registered by then. On success it adds a message. Any exception is turned into
        /// two error messages with ErrorExecutingRequest and is not rethrown.
        /// </summary>
        private void EnforceConfig()
        {
            var enforceConfig = EnforcedConfig;
            var importExportFactory = container.Resolve<IImportExportFactory>();
            var importExportService = importExportFactory
                .CreateWithSettingsAgents(
                    container.Resolve<IFileService>(),
                    container.Resolve<Api.Configuration.IConfigurationService>(),
                    container.Resolve<Api.Configuration.ISqlRaceConfigurationService>(),
                    container.Resolve<IFileSystemProvider>(),
                    container.Resolve<IAtlasEnvironmentInfoProvider>(),
                    container.Resolve<Api.Configuration.ILegacyConfigurationService>(),
                    container.Resolve<Api.Configuration.IDatabaseConnectionConfigurationService>(),
                    logger);
            try
            {
                importExportService.ImportCompleteBundle(enforceConfig.sourceFolder, enforceConfig.profileName);
                Messages.Add(Resources.ConfigurationImportedSuccessfully);
            }
            catch (Exception ex)
            {
                LogError("Unable to enforce configuration: profile '" + enforceConfig.profileName + "' in " +
                         enforceConfig.sourceFolder,
                    ProgramExitCode.ErrorExecutingRequest);
                LogError(ex.Message ?? "", ProgramExitCode.ErrorExecutingRequest);
            }
        }

        /// <summary>
        /// Lazy iterator whose side effects (LogError, WorkbookToLoad) happen only while
        /// SetArgs enumerates it.
        /// </summary>
        private IEnumerable<(string, string)> InterpretArgs(IEnumerable<string> startUpArgs)
        {
            foreach (var startUpArg in startUpArgs)
            {
                // Splitting at the first colon only lets values contain colons, such as drive
                // paths. Names are trimmed and upper-cased, so "-help" and " -Help" both match.
                // Values are kept exactly as given.
                var arg = startUpArg.Split(':', 2);
                arg[0] = arg[0].Trim().ToUpper();

                switch (arg[0])
                {
                    case OptionNoPromptString:
                    case OptionShowHelpString:
                    case OptionTestModeString:
                        // Flag switches take no value, so "-HELP:x" is reported as invalid.
                        if (arg.Length == 1)
                        {
                            yield return (arg[0], null);
                        }
                        else
                        {
                            LogError("invalid argument: '" + startUpArg + "'", ProgramExitCode.BadArgument);
                        }

                        break;
                    case ArgumentEnforceConfigString:
                        if (arg.Length == 2)
                        {
                            yield return (arg[0], arg[1]);
                        }
                        else
                        {
                            LogError("invalid argument: '" + startUpArg + "'", ProgramExitCode.BadArgument);
                        }

                        break;
                    case ArgumentWorkbookToLoadString:
                        if (arg.Length == 2)
                        {
                            // This is set before yielding and runs for every -W. With a repeated
                            // -W it ends up holding the last value, while Arguments keeps the
                            // first.
                            WorkbookToLoad = arg[1];
                            yield return (arg[0], arg[1]);
                        }
                        else
                        {
                            LogError("invalid argument: '" + startUpArg + "'", ProgramExitCode.BadArgument);
                        }

                        break;
                    default:
                        LogError("invalid argument: '" + startUpArg + "'", ProgramExitCode.BadArgument);
                        break;
                }
            }
        }

        private void ValidateArgs()
        {
            if (EnforcedConfigRequested && EnforcedConfig.profileName == null)
            {
                LogError("no valid profile name for enforced config'", ProgramExitCode.BadArgument);
            }
        }

        private const string OptionShowHelpString = "-HELP";
        private const string OptionNoPromptString = "-NOPROMPT";
        private const string OptionTestModeString = "-TESTMODE";
        private const string ArgumentEnforceConfigString = "-ENFORCECONFIG";
        private const string ArgumentWorkbookToLoadString = "-W";
    }
}
