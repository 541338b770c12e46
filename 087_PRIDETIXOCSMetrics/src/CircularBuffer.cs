using System;

namespace PRIDETIX.OCS.Metrics
{
    /// <summary>
    /// Fixed-capacity first-in first-out buffer; when full it either overwrites the oldest item
    /// (allowOverflow) or refuses the new one.
    /// </summary>
    internal class CircularBuffer<T>
    {
        private readonly T[] buffer;
        private readonly bool allowOverflow;
        private int head;
        private int size;

        public CircularBuffer(int capacity, bool allowOverflow)
        {
            if (capacity <= 0)
                throw new ArgumentOutOfRangeException(nameof(capacity));
            buffer = new T[capacity];
            this.allowOverflow = allowOverflow;
        }

        /// <summary>
        /// Number of items held and not yet taken by Get.
        /// </summary>
        public int Size
        {
            get { return size; }
        }

        public void Put(T item)
        {
            if (size == buffer.Length)
            {
                if (!allowOverflow)
                    throw new InvalidOperationException("Circular buffer is full.");
                // Drop the oldest item to make room.
                head = (head + 1) % buffer.Length;
                size--;
            }
            buffer[(head + size) % buffer.Length] = item;
            size++;
        }

        /// <summary>
        /// Removes and returns the oldest count items, oldest first.
        /// </summary>
        public T[] Get(int count)
        {
            if (count < 0 || count > size)
                throw new ArgumentOutOfRangeException(nameof(count));
            var result = new T[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = buffer[head];
                buffer[head] = default(T);
                head = (head + 1) % buffer.Length;
            }
            size -= count;
            return result;
        }
    }
}
