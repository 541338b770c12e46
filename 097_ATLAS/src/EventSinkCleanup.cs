namespace ATLAS
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    /// <summary>
    /// The event providers' cleanup, run from Dispose and from the finalizer: every sink helper
    /// still advised is unadvised by its cookie and the connection point is released, under the
    /// same lock on the provider as the add and remove methods.
    /// </summary>
    internal static class EventSinkCleanup
    {
        internal static void Release(object provider, ref IConnectionPoint connectionPoint, ref ArrayList sinkHelpers, Func<object, int> cookie)
        {
            Monitor.Enter(provider);
            try
            {
                if (connectionPoint != null)
                {
                    foreach (object sinkHelper in sinkHelpers)
                    {
                        connectionPoint.Unadvise(cookie(sinkHelper));
                    }
                    Marshal.ReleaseComObject(connectionPoint);
                    connectionPoint = null;
                    sinkHelpers = null;
                }
            }
            catch (Exception)
            {
                // It also runs on the finalizer thread, where an exception would end the process;
                // a source that has already gone away leaves nothing to release.
            }
            finally
            {
                Monitor.Exit(provider);
            }
        }
    }
}
