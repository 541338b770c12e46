/*
 * Opens the constants editor. The command can always run; it asks the view factory for the view
 * whose identity is held in the resources, attaches that view to a host window through the view
 * registry, then shows and activates it.
 */
using System;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Properties;

namespace ZenteRix.Plugins.FunctionEditor.Commands
{
    internal class ShowConstantsEditorCommand : ICommand
    {
        private readonly IViewFactory viewFactory;
        private readonly IViewRegistry viewRegistry;

        public ShowConstantsEditorCommand(IViewFactory viewFactory,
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
            var constantEditorWindow =
                viewFactory.CreateView<IConstantEditorWindow>(Resources.ConstantEditorWindowIdentity);
            // A null view fails here with a clear message, rather than with a null reference in
            // the calls below.
            if (constantEditorWindow == null)
                throw new InvalidOperationException("Failed to create view for the Constants Editor.");

            // The host is attached before Show, so the window is never shown without it.
            viewRegistry.SetHostWindowOn(constantEditorWindow);

            // And then show the window.
            constantEditorWindow.Show();
            constantEditorWindow.Activate();
        }
        #endregion
    }
}
