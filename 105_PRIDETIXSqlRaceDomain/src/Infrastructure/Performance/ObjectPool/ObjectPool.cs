using System;
using System.Threading;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance.ObjectPool
{
    /// <summary>
    /// Keeps up to size freed objects for reuse. Allocate hands out a kept object or makes a new
    /// one with the factory; Free keeps the object when there is room, else lets it go.
    /// </summary>
    internal sealed class ObjectPool<T> where T : class
    {
        private readonly Func<T> factory;
        private readonly T[] items;

        public ObjectPool(Func<T> factory, int size)
        {
            this.factory = factory ?? throw new ArgumentNullException(nameof(factory));
            items = new T[size];
        }

        public T Allocate()
        {
            for (var i = 0; i < items.Length; i++)
            {
                var item = items[i];
                if (item != null && Interlocked.CompareExchange(ref items[i], null, item) == item)
                {
                    return item;
                }
            }

            return factory();
        }

        public void Free(T obj)
        {
            for (var i = 0; i < items.Length; i++)
            {
                if (items[i] == null && Interlocked.CompareExchange(ref items[i], obj, null) == null)
                {
                    return;
                }
            }
        }
    }
}
