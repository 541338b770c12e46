using ZenteRix.Diagnostics;
using System;
using System.Windows;

namespace ZenteRix.Host
{
    // A callback service mainly used to determine if the main UI thread is responsive. This check is triggered by the watchdog process.
    internal sealed class WatchdogCallbackService : WatchdogCallbackServiceBase
    {
        /// <summary>
        /// Blocks until the UI dispatcher runs an empty delegate. If the UI thread is hung, this
        /// call never returns, and the watchdog takes that as unresponsive.
        /// </summary>
        public override void CheckIfStillResponsive()
        {
            Application.Current.Dispatcher.Invoke(
                new Action(() =>
                {
                    // No actions are required, it is only necessary to know that the dispatcher call didn't time out and execute the delegate.
                })
            );
        }
    }
}
