/*
 * Opens the function editor window. The command can always run; it creates the view under a fixed
 * name, attaches it to its host through the view registry, then shows and activates it.
 */
using System;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Commands
{
    internal class ShowFunctionEditorWindowCommand : ICommand
    {
        /// <summary>
        /// This identity is handed to the view factory to pick which view to create.
        /// </summary>
        private const string ViewName = "FunctionEditorWindow";

        private readonly IViewFactory viewFactory;
        private readonly IViewRegistry viewRegistry;

        public ShowFunctionEditorWindowCommand(IViewFactory viewFactory,
                                               IViewRegistry viewRegistry)
        {
            this.viewFactory = viewFactory;
            this.viewRegistry = viewRegistry;
        }

        #region ICommand implementation
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var functionEditorWindow = viewFactory.CreateView<IFunctionEditorWindow>(ViewName);

            // The host is attached before the window is shown.
            viewRegistry.SetHostWindowOn(functionEditorWindow);

            // And then show the window.
            functionEditorWindow.Show();
            functionEditorWindow.Activate();
        }
        #endregion
    }
}
