using System.Windows.Controls;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommandSignalHandlers;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Platform.Presentation.Wpf.CommandSignalHandlers
{
    /// <summary>
    /// Prints a display's view on the printer the user picks.
    /// </summary>
    public sealed class HandleSystemPrintDisplay : IDisplayViewModelCommandSignalHandler
    {
        private readonly ILogger logger;

        public HandleSystemPrintDisplay(ILogger logger)
        {
            this.logger = logger;
        }

        public string CommandName => "SystemPrintDisplay";

        public void Execute(IDisplayViewModel displayViewModel)
        {
            var view = DisplayViewFinder.FindView(displayViewModel);
            if (view == null)
            {
                logger.Error($"No open view shows the display {displayViewModel.Title}: nothing to print.");
                return;
            }

            var printable = displayViewModel as IPrintableDisplayViewModel;
            // OnPrintPreview is called although no preview window is shown. The view model gets
            // the same hooks as with the preview command.
            printable?.OnPrintPreview();
            var printDialog = new PrintDialog();
            // On a cancelled dialog nothing is printed and OnPrintExecuted is not called.
            if (printDialog.ShowDialog() == true)
            {
                printDialog.PrintVisual(view, displayViewModel.Title);
                printable?.OnPrintExecuted();
            }
        }
    }
}
