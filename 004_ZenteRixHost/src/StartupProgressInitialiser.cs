/*
 * Shows a splash screen when startup begins and the main window when it completes, using the view
 * services given to the constructor. On completion it creates the view registered as "MainWindow",
 * registers it as the host window, makes it the application's main window, shows it, and then
 * sends MainWindowVisible on the signal bus. Initialise does no work and reports success. The
 * priority and text properties are never assigned here, so they keep their default values.
 */
using ZenteRix.Api;
using ZenteRix.Api.Initialisation;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Core.Signals;
using System.Windows;

namespace ZenteRix.Host
{
    internal sealed class StartupProgressInitialiser : IStartupProgressInitialiser, IInitialise
    {
        private readonly ISignalBus signalBus;
        private readonly IViewFactory viewFactory;
        private readonly IViewRegistry viewRegistry;
        private readonly IWindowLoader windowLoader;
        /// <summary>
        /// Null until OnStartupComplete has run.
        /// </summary>
        private IWindow mainWindow;

        public StartupProgressInitialiser(ISignalBus signalBus, IViewFactory viewFactory, IViewRegistry viewRegistry, IWindowLoader windowLoader)
        {
            this.signalBus = signalBus;
            this.viewFactory = viewFactory;
            this.viewRegistry = viewRegistry;
            this.windowLoader = windowLoader;
        }

        #region IInitialise Members

        public Priority InitialisationPriority
        {
            get;
            private set;
        }

        public string InitialisationText
        {
            get;
            private set;
        }

        public InitialisationResult Initialise()
        {
            return new InitialisationResult(InitialisationStatus.Success, null);
        }

        public void OnStartupBegin()
        {
            ShowSplashScreen();
        }

        public void OnStartupComplete()
        {
            ShowMainWindow();
        }

        #endregion

        private void ShowMainWindow()
        {
            mainWindow = viewFactory.CreateView<IWindow>("MainWindow", null);
            viewRegistry.RegisterHostWindow(mainWindow);
            // The created view must be a WPF Window, or this cast throws InvalidCastException.
            Application.Current.MainWindow = (Window)mainWindow;
            mainWindow.Show();
            // Sent after Show, so subscribers find the window already visible.
            signalBus.Send(new MainWindowVisible());
        }

        private void ShowSplashScreen()
        {
            windowLoader.Load("SplashScreenWindow");
        }
    }
}
