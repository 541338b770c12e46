using Google.Protobuf;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SELNEVO.FFC
{
    using Protobuf;

    /// <summary>
    /// Stateful parameterizer for serialized FFC Bloom filters.
    /// </summary>
    public sealed class FastConfigBloomFilter
    {
        /// <summary>
        /// The "mighty" default error rate for a Bloom filter.
        /// </summary>
        internal const double DefaultErrorRate = 0.001; // a.k.a. "mighty"

        /// <summary>
        /// The bit count is always a multiple of 8 so the filter serializes to whole bytes.
        /// </summary>
        private readonly BitArray bits;
        private readonly int k;

        /// <summary>
        /// Hydrate a filter from serialized form.
        /// </summary>
        /// <param name="serializedBloomFilter">Bloom filter to hydrate.</param>
        /// <returns>A filter hydrated from serialized form.</returns>
        public static FastConfigBloomFilter FromSerialized(BloomFilter serializedBloomFilter)
        {
            // Bytes map to bits least-significant bit first, matching what ToSerialized writes. K
            // must be positive or the private constructor throws.
            return new FastConfigBloomFilter(new BitArray(serializedBloomFilter.Bytes.ToByteArray()), serializedBloomFilter.K);
        }

        /// <summary>
        /// Constructs a new <see cref="FastConfigBloomFilter"/> with given capacity
        /// and "mighty" error rate of 0.001.
        /// </summary>
        /// <param name="capacity">The capacity of the filter, in terms of the number of objects it is intended to hold.</param>
        public FastConfigBloomFilter(int capacity)
        {
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(capacity));
            }

            // A capacity of zero is treated as one, so m and k stay positive.
            if (capacity == 0)
            {
                ++capacity;
            }

            var n = BestM(capacity, DefaultErrorRate);
            k = BestK(capacity, n);
            // Example: capacity 1000 gives m = 14378, which rounds up to 14384 bits, and k = 10.
            bits = new BitArray((int)(Math.Ceiling(n / 8.0) * 8));
        }

        private FastConfigBloomFilter(BitArray bits, int k)
        {
            if (bits == null)
            {
                throw new ArgumentNullException(nameof(bits));
            }

            if (k <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(k));
            }

            this.bits = bits;
            this.k = k;
        }


        /// <summary>
        /// The size of the bits (filter) array.
        /// </summary>
        public int M { get { return bits.Count; } }

        /// <summary>
        /// The number of inner hashes for the filter.
        /// </summary>
        public int K { get { return k; } }

        /// <summary>
        /// The error rate.
        /// </summary>
        public double P { get { return DefaultErrorRate; } }


        private static int BestM(int n, double p)
        {
            // Computes m = n * ln(1/p) / (ln 2)^2 as a change of logarithm base; p = 0.001 gives
            // about 14.38 bits per item.
            return (int)Math.Ceiling(n * Math.Log(p, 1.0 / Math.Pow(2, Math.Log(2))));
        }

        private static int BestK(int capacity, int m)
        {
            // k = (m/n) * ln 2 minimizes the false-positive rate for a given m.
            return (int)Math.Round(Math.Log(2) * m / capacity);
        }

        /// <summary>
        /// Add an item to the filter.
        /// </summary>
        /// <param name="key">Item to add.</param>
        public FastConfigBloomFilter Add(string key)
        {
            // The same UTF-8 bytes and the same two hashes must be used in Add and Contains, or
            // lookups miss items that were added.
            var bytes = ByteString.CopyFromUtf8(key);
            var jenkins = HashFunctions.JenkinsHash(bytes);
            var fnv = HashFunctions.FNV1aHash(bytes);
            for (int i = 0; i < k; ++i)
            {
                bits.Set(DillingerManolios(jenkins, fnv, i), true);
            }

            return this;
        }

        /// <summary>
        /// Add a range of items to the filter.
        /// </summary>
        /// <param name="keys">Items to add.</param>
        public FastConfigBloomFilter AddRange(IEnumerable<string> keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }

            foreach (var key in keys)
            {
                Add(key);
            }

            return this;
        }

        /// <summary>
        /// Checks if the filter contains the given item.
        /// </summary>
        /// <param name="key">Item to test for.</param>
        public bool Contains(string key)
        {
            // May report true for an item that was never added, at about rate P; a false result is
            // always exact.
            var bytes = ByteString.CopyFromUtf8(key);
            var jenkins = HashFunctions.JenkinsHash(bytes);
            var fnv = HashFunctions.FNV1aHash(bytes);
            for (int i = 0; i < k; ++i)
            {
                if (!bits[DillingerManolios(jenkins, fnv, i)])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Serializes this filter.
        /// </summary>
        /// <returns>A protocol buffers message denoting the serialized filter.</returns>
        public BloomFilter ToSerialized()
        {
            // The exact division relies on the bit count being a multiple of 8, which both
            // constructors produce for freshly built filters.
            var bytes = new byte[bits.Count / 8];
            bits.CopyTo(bytes, 0);
            return new BloomFilter()
            {
                Bytes = ByteString.CopyFrom(bytes),
                K = k
            };
        }

        /// <summary>
        /// Derives the i-th index as h1 + i*h2, so only two hashes are needed for k indexes. The
        /// arithmetic is unsigned and wraps modulo 2^32 before the modulo by the bit count.
        /// </summary>
        private int DillingerManolios(uint primaryHash, uint secondaryHash, int i)
        {
            return (int)((primaryHash + i * secondaryHash) % bits.Count);
        }
    }
}
