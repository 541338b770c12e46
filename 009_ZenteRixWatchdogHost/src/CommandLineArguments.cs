/*
 * Declares the two command-line options, read by the parser in App.OnStartup.
 */
using CommandLine;

namespace ZenteRix.WatchdogHost
{
    public class CommandLineArguments
    {
        [Option('a', "autoclose", Required = false, HelpText = "Auto close on exit")]
        public bool AutoClose { get; set; }

        [Option('p', "port", Required = false, Default = 9857, HelpText ="TCP Port")]
        public int TcpPort { get; set; }
    }
}
