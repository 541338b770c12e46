using System.Collections;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    /// <summary>
    /// Hash codes that stay the same from one process to the next (string.GetHashCode does not),
    /// so they can be stored. A sequence hashes its items' text in order; any other object hashes
    /// its text.
    /// </summary>
    internal static class PersistableHashCode
    {
        private const uint FnvOffsetBasis = 2166136261;
        private const uint FnvPrime = 16777619;

        public static int GetPersistableHashCode(object value)
        {
            var hash = FnvOffsetBasis;
            if (value is IEnumerable items && value is not string)
            {
                foreach (var item in items)
                {
                    hash = Add(hash, item?.ToString());
                }
            }
            else
            {
                hash = Add(hash, value?.ToString());
            }

            return unchecked((int)hash);
        }

        // FNV-1a over the UTF-16 code units; a null adds one zero unit, so null and "" differ.
        private static uint Add(uint hash, string text)
        {
            unchecked
            {
                if (text == null)
                {
                    return hash * FnvPrime;
                }

                foreach (var c in text)
                {
                    hash = (hash ^ (byte)c) * FnvPrime;
                    hash = (hash ^ (byte)(c >> 8)) * FnvPrime;
                }

                // Separator, so ["ab", "c"] and ["a", "bc"] differ.
                return (hash ^ 0xFF) * FnvPrime;
            }
        }
    }
}
