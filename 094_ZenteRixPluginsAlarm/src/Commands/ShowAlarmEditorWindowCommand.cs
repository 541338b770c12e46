/*
 * WPF command that opens the alarm editor by sending an OpenAlarmEditor signal on the injected
 * signal bus.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Commands;

internal sealed class ShowAlarmEditorWindowCommand : System.Windows.Input.ICommand
{
    private readonly ISignalBus signalBus;

    public ShowAlarmEditorWindowCommand(ISignalBus signalBus)
    {
        this.signalBus = signalBus;
    }

    public event EventHandler CanExecuteChanged;

    /// <summary>
    /// Always returns true, and nothing here raises CanExecuteChanged, so the command stays
    /// enabled.
    /// </summary>
    public bool CanExecute(object parameter)
    {
        return true;
    }

    public void Execute(object parameter)
    {
        this.signalBus.Send(new OpenAlarmEditor());
    }
}
