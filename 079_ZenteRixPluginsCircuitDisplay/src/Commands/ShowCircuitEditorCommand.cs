/*
 * A WPF command that asks the injected view service to open the circuit editor window, or activate
 * it if already open. CanExecute always returns true, so nothing ever needs to raise
 * CanExecuteChanged.
 */
using ZenteRix.Api;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.CircuitDisplay.Properties;
using System;
using System.Windows.Input;

namespace ZenteRix.Plugins.CircuitDisplay.Commands
{
    class ShowCircuitEditorCommand : ICommand
    {
        private readonly IViewService viewService;

        public ShowCircuitEditorCommand(IViewService viewService)
        {
            this.viewService = viewService;
        }

        #region ICommand implementation

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The command parameter is ignored, and the window always receives a Parameter wrapping
        /// null CircuitData.
        /// </summary>
        public void Execute(object parameter)
        {
            // Launch the circuit editor not requiring a new circuit
            this.viewService.OpenOrActivateWindow(Resources.CircuitEditorWindow, 
                new Parameter<CircuitData>(null));
        }

        #endregion ICommand implementation
    }
}
