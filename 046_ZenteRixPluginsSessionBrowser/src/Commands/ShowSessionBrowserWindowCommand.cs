/*
 * Opens the session browser window: Execute asks the view factory for a window view named
 * "SessionBrowserWindow", has the view registry set its host window, then shows and activates it.
 * The whole sequence runs inside a metric timer for the session-browser display metric, so the
 * recorded time covers creating the view as well as showing it. CanExecute returns true, so the
 * command is always enabled.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Platform.Diagnostics;

namespace ZenteRix.Plugins.SessionBrowser.Commands
{
    internal sealed class ShowSessionBrowserWindowCommand : ICommand
    {
        private readonly IAtlasMetrics metrics;
        private readonly IViewFactory viewFactory;
        private readonly IViewRegistry viewRegistry;


        public ShowSessionBrowserWindowCommand(IAtlasMetrics metrics, IViewFactory viewFactory, IViewRegistry viewRegistry)
        {
            this.metrics = metrics;
            this.viewFactory = viewFactory;
            this.viewRegistry = viewRegistry;
        }

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Disposing the timer at the end of the using block ends the measurement, after the
            // window has been shown.
            using (this.metrics.GetMetricTimer(MetricDefinitions.SessionBrowserDisplay, null))
            {
                var window = this.viewFactory.CreateView<IWindow>("SessionBrowserWindow");
                this.viewRegistry.SetHostWindowOn(window);
                window.ShowAndActivate();
            }
        }

        #endregion
    }
}
