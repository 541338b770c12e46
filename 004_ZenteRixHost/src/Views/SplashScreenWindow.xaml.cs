/*
 * A splash window that centres itself on the primary screen once loaded and then runs the caller's
 * LoadedAction. It closes itself when the signal bus publishes MainWindowVisible, SystemShutdown
 * or FatalInitialisationError, or when the user double-clicks it. All three subscriptions are made
 * in the constructor and held in one composite, which is disposed when the window unloads.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Input;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Signals;
using ZenteRix.Host.Interfaces;

namespace ZenteRix.Host.Views
{
    /// <summary>
    /// Interaction logic for SplashScreenWindow.xaml
    /// </summary>
    internal sealed partial class SplashScreenWindow : Window, ISplashScreenWindow
    {
        public SplashScreenWindow(ISignalBus signalBus)
        {
            Loaded += HandleWindowLoaded;
            Unloaded += HandleWindowUnloaded;

            var compositeDisposable = new CompositeDisposable
                                      {
                                          signalBus.Subscribe<MainWindowVisible>(s =>
                                                                                 {
                                                                                     // Signals can be published from any thread, but
                                                                                     // Close must run on the window's thread.
                                                                                     // Dispatcher.Invoke marshals the call there and
                                                                                     // blocks the publisher until the call has run.
                                                                                     Dispatcher.Invoke(Close);
                                                                                 }),
                                          signalBus.Subscribe<SystemShutdown>(s =>
                                          {
                                              Dispatcher.Invoke(Close);
                                          }),
                                          signalBus.Subscribe<FatalInitialisationError>(s =>
                                          {
                                              Dispatcher.Invoke(Close);
                                          })
                                      };

            // Holding the subscriptions together lets the Unloaded handler end all three with a
            // single Dispose.
            signalCollection = compositeDisposable;

            InitializeComponent();
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }

        private readonly CompositeDisposable signalCollection;

        private void HandleWindowLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // For example, a 1920-pixel-wide screen and a 600-pixel-wide window give Left = (1920
            // - 600) / 2 = 660.
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
            LoadedAction?.Invoke();
        }

        private void HandleWindowUnloaded(object sender, RoutedEventArgs e)
        {
            // Disposing ends the bus subscriptions, so later signals no longer try to close this
            // window.
            signalCollection.Dispose();
        }

        /// <summary>
        /// Lets the user dismiss the splash early without waiting for any signal.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

    }
}
