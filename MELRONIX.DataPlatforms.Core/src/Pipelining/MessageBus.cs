using System;
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Core.Pipelining
{
    /// <summary>
    /// In-process bus of a pipeline: each published message goes, synchronously and in subscription
    /// order, to every handler subscribed for its exact type.
    /// </summary>
    public class MessageBus
    {
        private readonly Dictionary<Type, List<Delegate>> handlers = new();
        private readonly object handlersLock = new();

        public void Subscribe<T>(Action<T> handler)
        {
            lock (handlersLock)
            {
                if (!handlers.TryGetValue(typeof(T), out var list))
                {
                    list = new List<Delegate>();
                    handlers[typeof(T)] = list;
                }

                list.Add(handler);
            }
        }

        public void Publish<T>(T message)
        {
            Delegate[] subscribed;
            lock (handlersLock)
            {
                if (!handlers.TryGetValue(message?.GetType() ?? typeof(T), out var list))
                {
                    return;
                }

                subscribed = list.ToArray();
            }

            foreach (var handler in subscribed)
            {
                handler.DynamicInvoke(message);
            }
        }
    }
}
