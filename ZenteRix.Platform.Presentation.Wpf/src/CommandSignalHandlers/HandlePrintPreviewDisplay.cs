using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommandSignalHandlers;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Platform.Presentation.Wpf.CommandSignalHandlers
{
    /// <summary>
    /// Shows a display's view as it will print, in a window that prints it on the printer the user picks.
    /// </summary>
    public sealed class HandlePrintPreviewDisplay : IDisplayViewModelCommandSignalHandler
    {
        private readonly ILogger logger;

        public HandlePrintPreviewDisplay(ILogger logger)
        {
            this.logger = logger;
        }

        public string CommandName => "PrintPreviewDisplay";

        public void Execute(IDisplayViewModel displayViewModel)
        {
            // Only a view that is open can be previewed. Both the preview brush and the print use
            // this live visual.
            var view = DisplayViewFinder.FindView(displayViewModel);
            if (view == null)
            {
                logger.Error($"No open view shows the display {displayViewModel.Title}: nothing to preview.");
                return;
            }

            var printable = displayViewModel as IPrintableDisplayViewModel;
            // OnPrintPreview runs before the window opens. OnPrintExecuted follows only when the
            // user confirms a print.
            printable?.OnPrintPreview();

            var preview = new Window
            {
                Title = $"Print Preview - {displayViewModel.Title}",
                Width = 800,
                Height = 600,
                Owner = Application.Current?.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            var printButton = new Button { Content = "Print", Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Right };
            printButton.Click += (_, _) =>
            {
                var printDialog = new PrintDialog();
                if (printDialog.ShowDialog() == true)
                {
                    printDialog.PrintVisual(view, displayViewModel.Title);
                    printable?.OnPrintExecuted();
                    // The preview closes only after a print; cancelling the dialog leaves it open.
                    preview.Close();
                }
            };
            var panel = new DockPanel();
            DockPanel.SetDock(printButton, Dock.Top);
            panel.Children.Add(printButton);
            // The VisualBrush paints the live view, so the preview follows the display rather than
            // showing a snapshot. Uniform keeps its aspect ratio, and as the last child the
            // rectangle fills the rest of the panel.
            panel.Children.Add(new Rectangle { Fill = new VisualBrush(view) { Stretch = Stretch.Uniform } });
            preview.Content = panel;
            // Show rather than ShowDialog, so this returns while the preview stays open.
            preview.Show();
        }
    }
}
