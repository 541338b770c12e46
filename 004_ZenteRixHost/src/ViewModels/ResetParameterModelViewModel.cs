using System.Windows.Input;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Signals;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace ZenteRix.Host.ViewModels
{
    /// <summary>
    /// The reset parameter models dialog: resetting asks the parameter property service (through the signal bus)
    /// to put the parameter models back to their defaults.
    /// </summary>
    internal sealed class ResetParameterModelViewModel : IResetParameterModelViewModel
    {
        public ResetParameterModelViewModel(ISignalBus signalBus)
        {
            ResetCommand = new DelegateCommand(() => signalBus.Send(new ResetParameterModels()));
        }

        public ICommand ResetCommand { get; }
    }
}
