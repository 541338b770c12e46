/*
 * Wraps one object taken from a pool: the allocator runs at construction, and Dispose hands the
 * object back through the releaser.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance.ObjectPool
{
    internal struct PooledObject<T> : IDisposable where T : class
    {
        private readonly ObjectPool<T> pool;
        private readonly Action<ObjectPool<T>, T> releaser;

        public PooledObject(ObjectPool<T> pool, Func<ObjectPool<T>, T> allocator, Action<ObjectPool<T>, T> releaser)
        {
            // Clearing the whole struct first lets the Object auto-property be assigned inside the
            // struct constructor.
            this = default(PooledObject<T>);
            this.pool = pool;
            Object = allocator(pool);
            this.releaser = releaser;
        }

        public T Object { get; private set; }

        public void Dispose()
        {
            // Object is nulled after release, so a repeated Dispose on the same instance does
            // nothing.
            if (Object != null)
            {
                releaser(pool, Object);
                Object = null;
            }
        }
    }
}
