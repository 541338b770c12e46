using System.Linq;
using Xunit;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Host;

namespace ZenteRix.Tests.P004
{
    // CommandLineInterface touches no WPF type while it parses, so ZenteRix.Host.dll is referenced directly.
    // The container is only used by -ENFORCECONFIG's import, which these tests do not run.
    public class CommandLineInterfaceTests
    {
        /// <summary>
        /// SetArgs returns true for bad arguments too; it is false only on a second call. The null
        /// container is never reached here.
        /// </summary>
        private static CommandLineInterface Parse(params string[] args)
        {
            var cli = new CommandLineInterface(new Logger(nameof(CommandLineInterfaceTests)), null);
            Assert.True(cli.SetArgs(args));
            return cli;
        }

        [Fact]
        public void WorkbookSwitchKeepsTheDriveColonAndStartsWithoutPrompt()
        {
            // Only the first colon separates the switch from its value, so the drive colon stays
            // in the path.
            var cli = Parse(@"-w:C:\Workbooks\Race.awb");

            Assert.Equal(@"C:\Workbooks\Race.awb", cli.WorkbookToLoad);
            Assert.Equal(@"C:\Workbooks\Race.awb", cli.Arguments["-W"]);
            Assert.False(cli.HasError);
            Assert.False(cli.DisplayToUser);
            Assert.False(cli.ExitRequired);
        }

        [Fact]
        public void HelpSwitchIsShownToTheUser()
        {
            var cli = Parse("-Help");

            Assert.True(cli.OptionShowHelp);
            Assert.True(cli.DisplayToUser);
            Assert.False(cli.HasError);
        }

        [Fact]
        public void UnknownSwitchIsAnErrorShownToTheUser()
        {
            // -HELP takes no value, so "-HELP:now" is rejected like an unknown switch. Both are
            // reported in the order given, and neither is kept.
            var cli = Parse("-HELP:now", "-FOO");

            Assert.True(cli.HasError);
            Assert.Equal(ProgramExitCode.BadArgument, cli.ExitCode);
            Assert.Equal(new[] { "invalid argument: '-HELP:now'", "invalid argument: '-FOO'" }, cli.Messages);
            Assert.Empty(cli.Arguments);
            Assert.True(cli.DisplayToUser);
        }

        [Fact]
        public void NoPromptHidesTheErrorButKeepsTheExitCode()
        {
            // Stored keys are upper case whatever case was typed.
            var cli = Parse("-noprompt", "-FOO");

            Assert.Equal(new[] { "-NOPROMPT" }, cli.Arguments.Keys.ToArray());
            Assert.True(cli.HasError);
            Assert.Equal(ProgramExitCode.BadArgument, cli.ExitCode);
            Assert.False(cli.DisplayToUser);
        }

        [Fact]
        public void EnforcedConfigWithoutProfileIsRejectedAndNotRun()
        {
            var cli = Parse(@"-ENFORCECONFIG:C:\Config");

            Assert.True(cli.HasError);
            Assert.Equal("no valid profile name for enforced config'", cli.Messages.Single());
            Assert.False(cli.EnforcedConfigRequested);
            // Nothing runs because the request was never accepted, so no further message is added.
            cli.ExecuteCommandLineRequests();
            Assert.Single(cli.Messages);
        }

        [Fact]
        public void RepeatedSwitchIsAnErrorAndKeepsTheFirstValue()
        {
            // Switches are matched without regard to case, so -W and -w count as the same switch.
            var cli = Parse("-W:a.awb", "-w:b.awb");

            Assert.Equal("a.awb", cli.Arguments["-W"]);
            Assert.Equal("duplicate argument: '-W'", cli.Messages.Single());
            Assert.Equal(ProgramExitCode.BadArgument, cli.ExitCode);
        }

        [Fact]
        public void ArgumentsCannotBeSetTwice()
        {
            var cli = Parse("-HELP");

            // The second call is refused and keeps the first arguments, but it still sets the exit
            // code to BadArgument.
            Assert.False(cli.SetArgs(new[] { "-NOPROMPT" }));
            Assert.Equal(new[] { "-HELP" }, cli.Arguments.Keys.ToArray());
            Assert.Equal(ProgramExitCode.BadArgument, cli.ExitCode);
        }
    }
}
