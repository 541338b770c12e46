/*
 * Shuts the WPF application down, using the exit code from the shutdown data when it is given. The
 * shutdown runs on the UI thread, and calls from other threads are queued to it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ZenteRix.Api.Signals;

namespace ZenteRix.Host.ViewModels
{
    [ExcludeFromCodeCoverage]
    public class ApplicationShutDownDoer : IApplicationShutDownDoer
    {
        public void ShutDown(SystemShutdownData data)
        {
            Action action = () =>
                            {
                                if (data != null)
                                  Application.Current.Shutdown(data.ProgramExitCode);
                                else
                                  Application.Current.Shutdown();
                            };

            try
            {
                // On the dispatcher thread the shutdown runs at once; from any other thread
                // InvokeAsync queues it and returns without waiting for it to finish.
                if (Application.Current.Dispatcher.CheckAccess())
                    action.Invoke();
                else
                    Application.Current.Dispatcher.InvokeAsync(action);
            }
            catch (Exception e)
            {
                // Errors are only written to the console and not rethrown, so the caller gets no
                // exception from this method.
                Console.WriteLine(e);
            }
        }
    }
}
