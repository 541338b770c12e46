using System;

namespace PRIDETIX.SqlRace.Domain.Extensions
{
    internal static class EventHandlerExtensions
    {
        /// <summary>
        /// Raises the event when it has handlers; an event with none is left alone.
        /// </summary>
        public static void SafeInvoke<TEventArgs>(this EventHandler<TEventArgs> handler, object sender, TEventArgs e)
        {
            handler?.Invoke(sender, e);
        }
    }
}
