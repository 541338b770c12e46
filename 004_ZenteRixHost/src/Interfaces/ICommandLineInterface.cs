using System.Collections.Generic;

namespace ZenteRix.Host.Interfaces;

/// <summary>
/// This class creates a command-line interface. Other plugins can then use this inter-
/// face in order to allow execution inside a command shell to control Atlas.
/// </summary>
public interface ICommandLineInterface
{
    /// <summary>
    /// The parsed command line arguments, keyed by argument name.
    /// </summary>
    Dictionary<string, string> Arguments { get; }

    /// <summary>
    /// The command line that was used to run Atlas. May be null!
    /// </summary>
    string CommandLine { get; }

    /// <summary>
    /// Whether the outcome should be shown to the user.
    /// </summary>
    bool DisplayToUser { get; }

    /// <summary>
    /// If the Atlas argument 'Config=file:section/key' was given on the command line, return the section and key.
    /// </summary>
    (string sourceFolder, string profileName) EnforcedConfig { get; }

    /// <summary>
    /// Returns true if the argument 'Config=file:section/key' was given on the command line
    /// </summary>
    bool EnforcedConfigRequested { get; }

    /// <summary>
    /// Issue warnings, etc.
    /// </summary>
    List<string> Messages { get; }

    /// <summary>
    /// Passed into ExecuteRequests.
    /// </summary>
    ProgramExitCode ExitCode { get; }

    /// <summary>
    /// True if the app needs to exit
    /// </summary>
    bool ExitRequired { get; }

    /// <summary>
    /// True when Messages holds any entries.
    /// </summary>
    bool HasMessages { get; }
    bool OptionShowHelp { get; }
    bool OptionTestMode { get; }

    /// <summary>
    /// If the Atlas '/LoadWorkbook=xxx.xml' argument was given at startup, then grab the name of the workbook.
    /// </summary>
    string WorkbookToLoad { get; }

    /// <summary>
    /// Runs the requests parsed by SetArgs and sets ExitCode and ExitRequired.
    /// </summary>
    void ExecuteCommandLineRequests();

    /// <summary>
    /// Records an error message together with the exit code it implies.
    /// </summary>
    void LogError(string s, ProgramExitCode code);
    /// <summary>
    /// Must be called before the other members are read. Returns whether the arguments parsed.
    /// </summary>
    bool SetArgs(string[] args);
}
