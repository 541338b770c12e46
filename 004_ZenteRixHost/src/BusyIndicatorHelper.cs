/*
 * Renders a busy indicator on its own STA background thread with its own dispatcher, apart from
 * the main UI thread. Create hands a HostVisual to that worker and waits on the shared
 * AutoResetEvent until the worker has wrapped it in a VisualTargetPresentationSource. It then puts
 * the HostVisual into the main window's BusyWrapper. Destroy detaches it and shuts the worker's
 * dispatcher down, so it acts only after a Create has stored the thread.
 */
using ZenteRix.Host.Views;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace ZenteRix.Host
{
    internal static class BusyIndicatorHelper
    {
        internal static void CreateBusyIndicatorOnWorkerThread(MainWindow mainWindow)
        {
            HostVisual hostVisual = new HostVisual();

            busyIndicatorThread = new Thread(BusyIndicatorThread);
            busyIndicatorThread.SetApartmentState(ApartmentState.STA);
            busyIndicatorThread.IsBackground = true;
            busyIndicatorThread.Start(hostVisual);

            // Blocks until the worker signals that the VisualTarget over hostVisual exists, so the
            // visual is never attached before it has a target.
            BusyIndicatorResetEvent.WaitOne();

            mainWindow.BusyWrapper.Child = hostVisual;
        }

        internal static void DestroyBusyIndicatorOnWorkerThread(MainWindow mainWindow)
        {
            mainWindow.BusyWrapper.Child = null;

            if (busyIndicatorThread != null)
            {
                Dispatcher dispatcher = Dispatcher.FromThread(busyIndicatorThread);

                if (dispatcher != null)
                {
                    // Background priority lets work already queued on that dispatcher run first;
                    // the shutdown then ends Dispatcher.Run and the worker thread exits.
                    dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                }

                busyIndicatorThread = null;
            }
        }

        private static readonly AutoResetEvent BusyIndicatorResetEvent = new AutoResetEvent(false);
        private static Thread busyIndicatorThread = null;

        private static void BusyIndicatorThread(object arg)
        {
            HostVisual hostVisual = (HostVisual)arg;

            VisualTargetPresentationSource visualTargetPresentationSource = new VisualTargetPresentationSource(hostVisual);

            BusyIndicatorResetEvent.Set();

            visualTargetPresentationSource.RootVisual = new BusyIndicator() { Width = 120, Height = 120 };

            // Pumps messages on this thread until the shutdown queued by Destroy.
            Dispatcher.Run();
        }
    }
}
