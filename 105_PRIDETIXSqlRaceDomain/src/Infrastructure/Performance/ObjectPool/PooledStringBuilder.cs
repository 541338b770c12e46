/*
 * Keeps reusable StringBuilder wrappers in a shared pool. Callers take one with GetInstance and
 * append through Builder or the implicit StringBuilder conversion. They finish with
 * ToStringAndFree, which reads the text, then clears the builder and returns the wrapper to the
 * pool that created it. Builders whose capacity grew past 1024 are not put back.
 */
using System.Text;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance.ObjectPool
{
    internal sealed class PooledStringBuilder
    {
        private readonly ObjectPool<PooledStringBuilder> pool;
        public readonly StringBuilder Builder = new StringBuilder();

        private PooledStringBuilder(ObjectPool<PooledStringBuilder> pool)
        {
            this.pool = pool;
        }

        public int Length { get { return Builder.Length; } }

        public static ObjectPool<PooledStringBuilder> CreatePool()
        {
            // The variable is declared before the pool exists so the factory lambda can capture
            // it; each wrapper it creates then records that same pool to return to.
            ObjectPool<PooledStringBuilder> pool = null;
            pool = new ObjectPool<PooledStringBuilder>(() => new PooledStringBuilder(pool), 32);
            return pool;
        }

        // global pool
        private static readonly ObjectPool<PooledStringBuilder> PoolInstance = CreatePool();

        public void Free()
        {
            var builder = this.Builder;
            // do not store builders that are too large.
            if (builder.Capacity <= 1024)
            {
                builder.Clear();
                this.pool.Free(this);
            }
        }

        public static PooledStringBuilder GetInstance()
        {
            return PoolInstance.Allocate();
        }

        public static implicit operator StringBuilder(PooledStringBuilder obj)
        {
            return obj.Builder;
        }

        [System.Obsolete("Consider calling ToStringAndFree instead.")]
        public string ToString() => Builder.ToString();

        public string ToStringAndFree()
        {
            // The text is read before Free because Free clears the builder.
            var result = Builder.ToString();
            this.Free();
            return result;
        }

        public string ToStringAndFree(int startIndex, int length)
        {
            var result = Builder.ToString(startIndex, length);
            this.Free();
            return result;
        }
    }
}
