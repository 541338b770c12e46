/*
 * Exposes a command that can always run and, when run, sends a BuildAllFunctions signal on the
 * signal bus from the task-pool scheduler rather than from the caller's thread.
 */
using System.Reactive.Concurrency;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Signals;

namespace ZenteRix.Plugins.FunctionEditor.Commands
{
    internal sealed class BuildAllFunctionsCommand : ICommand
    {
        private readonly ISignalBus signalBus;
        private readonly ISchedulerProvider schedulerProvider;

        public BuildAllFunctionsCommand(ISignalBus signalBus,
                                        ISchedulerProvider schedulerProvider)
        {
            this.signalBus = signalBus;
            this.schedulerProvider = schedulerProvider;
        }

        #region ICommand implementation
        public event System.EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Send runs later on the task pool, so Execute returns before the signal is delivered
            // and before any build work it triggers.
            schedulerProvider.TaskPool.Schedule(() =>
                                                    signalBus.Send(new BuildAllFunctions()));
        }
        #endregion
    }
}
