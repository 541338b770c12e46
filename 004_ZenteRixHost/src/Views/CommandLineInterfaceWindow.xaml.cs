/*
 * Window for the command-line interface. It builds its view model from the injected interface and
 * a command that closes this window. The view model exists before InitializeComponent runs, and it
 * becomes the DataContext after the XAML has loaded.
 */
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Host.Interfaces;
using ZenteRix.Host.ViewModels;
using System.Windows;

namespace ZenteRix.Host.Views
{
    /// <summary>
    /// Interaction logic for CommandLineInterfaceWindow.xaml
    /// </summary>
    public partial class CommandLineInterfaceWindow : Window
    {
        internal CommandLineInterfaceViewModel ViewModel;

        public CommandLineInterfaceWindow(ICommandLineInterface commandLineInterface)
        {
            ViewModel = new CommandLineInterfaceViewModel(commandLineInterface, new DelegateCommand(() => this.Close()));

            InitializeComponent();
            this.DataContext = ViewModel;
        }
    }
}
