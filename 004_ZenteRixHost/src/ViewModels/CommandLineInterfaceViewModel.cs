/*
 * Gives a view the state of an ICommandLineInterface by forwarding each property read to it,
 * together with a close command supplied by whoever creates the view model.
 */
using System.Collections.Generic;

using System.Windows.Input;

using ZenteRix.Host.Interfaces;

namespace ZenteRix.Host.ViewModels
{
    public class CommandLineInterfaceViewModel
    {
        /// <summary>
        /// The constructor is internal, so only this assembly creates instances.
        /// </summary>
        internal CommandLineInterfaceViewModel(ICommandLineInterface cli, ICommand closeCommand)
        {
            this.cli = cli;

            CloseCommand = closeCommand;
        }

        public ICommand CloseCommand
        {
            get;
        }

        public string CommandLine => cli.CommandLine;

        public List<string> Messages => cli.Messages;

        public bool HasMessages => cli.HasMessages;

        public bool OptionShowHelp => cli.OptionShowHelp;

        private readonly ICommandLineInterface cli;
    }
}
