/*
 * Stores items in a list of equal-sized chunk arrays so no single array grows past a fixed length.
 * Add fills the current chunk and appends a fresh one when it is full, and the indexer turns a
 * flat index into a chunk and an offset. The parameterless constructor picks the chunk size from
 * the element type.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    using System;
    using System.Collections.Generic;

    internal class LargeArray<T>
    {
        private const int DefaultListCapacity = 10;
        private const int DoubleArrayCapacity = 999;
        private const int LongArrayCapacity = 10623;
        private const int ByteArrayCapacity = 84987;
        protected readonly List<T[]> InternalDataField;
        private readonly int arrayCapacity;
        private int internalCount;
        private int currentListIndex;
        private int currentArrayIndex = 0;

        protected LargeArray()
            : this(GetArrayCapacity())
        {
        }

        protected LargeArray(int capacity)
        {
            arrayCapacity = capacity;
            InternalDataField = new List<T[]>(DefaultListCapacity) { new T[arrayCapacity] };
        }

        /// <summary>
        /// listCapacity only presizes the list of chunks; Add can still append more chunks beyond
        /// it.
        /// </summary>
        internal LargeArray(int listCapacity, int arrayCapacity)
        {
            this.arrayCapacity = arrayCapacity;
            InternalDataField = new List<T[]>(listCapacity) { new T[this.arrayCapacity] };
        }

        public int Count
        {
            get { return internalCount; }
        }

        internal List<T[]> InternalData
        {
            get { return InternalDataField; }
        }

        public virtual T this[int i]
        {
            // With a chunk size of 999, index 2000 maps to chunk 2, offset 2.
            get { return InternalDataField[i / arrayCapacity][i % arrayCapacity]; }
        }

        public void Add(T data)
        {
            // A full chunk triggers a new one, and the item goes at offset 0, leaving
            // currentArrayIndex at 1.
            if (currentArrayIndex == arrayCapacity)
            {
                currentArrayIndex = 0;
                InternalDataField.Add(new T[arrayCapacity]);
                InternalDataField[++currentListIndex][currentArrayIndex++] = data;
            }
            else
            {
                InternalDataField[currentListIndex][currentArrayIndex++] = data;
            }

            internalCount++;
        }

        private static int GetArrayCapacity()
        {
            // Matches on the simple type name only; any other type throws.
            switch (typeof(T).Name)
            {
                case "Double":
                    return DoubleArrayCapacity;
                case "Int64":
                    return LongArrayCapacity;
                case "DataStatusType":
                    return ByteArrayCapacity;
                default:
                    throw new ArgumentException(string.Format("Type {0} not supported.", typeof(T).Name));
            }
        }
    }
}
