// ReSharper disable StyleCop.SA1600
namespace PRIDETIX.SqlRace.Common.Events
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    /// <summary>
    /// A class that can provide <see cref="EventBase">events</see> of different types.
    /// It uses a dictionary to keep a single instance of each event type.
    /// </summary>
    public class EventAggregator : IEventAggregator, IDisposable
    {
        /// <summary>
        /// One event per exact type; a subclass gets its own entry and its own subscribers.
        /// </summary>
        private readonly ConcurrentDictionary<Type, EventBase> events = new ConcurrentDictionary<Type, EventBase>();
        private readonly object locker = new object();

        /// <summary>
        /// Retrieves an instance of an event type. 
        /// If an instance of the event type does not exist, a new instance is created.
        /// </summary>
        /// <typeparam name="TEventType">The type of event to retrieve.</typeparam>
        /// <returns>A <see langword="new"/> or an already existent instance of the event type.</returns>
        public TEventType GetEvent<TEventType>()
            where TEventType : EventBase, new()
        {
            EventBase existingEvent;

            if (!events.TryGetValue(typeof(TEventType), out existingEvent))
            {
                lock (locker)
                {
                    // Checked again under the lock so that two threads asking for a new type
                    // receive the same instance.
                    if (!events.TryGetValue(typeof(TEventType), out existingEvent))
                    {
                        var newEvent = new TEventType();
                        events[typeof(TEventType)] = newEvent;
                        return newEvent;
                    }
                }
            }

            return (TEventType)existingEvent;
        }

        /// <summary>
        /// Releases the managed resources used by the <see cref="EventAggregator" />, and optionally releases unmanaged resources.
        /// </summary>
        /// <param name="disposing"><see langword="true" /> to release both managed and unmanaged resources; <see langword="false" /> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (locker)
                {
                    // Disposes each event's lock, so events handed out earlier throw
                    // ObjectDisposedException on later use. After the Clear, GetEvent creates
                    // fresh events.
                    foreach (var eventInstance in events.Values)
                    {
                        eventInstance.Dispose();
                    }

                    events.Clear();
                }
            }
        }

        /// <summary>
        /// Releases all managed and unmanaged resources used by <see cref="EventAggregator" />.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
