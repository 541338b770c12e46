using System;
using System.Security.Cryptography;

namespace PRIDETIX.SqlRace.Common.Utility
{
    /// <summary>
    /// Helpers for keys built from other keys.
    /// </summary>
    public static class GuidUtilities
    {
        /// <summary>
        /// Derives one key from several: the MD5 hash of their bytes in the given order. The same
        /// keys in the same order always give the same result; another order gives another key.
        /// </summary>
        public static Guid Combine(params Guid[] guids)
        {
            var bytes = new byte[guids.Length * 16];
            for (int i = 0; i < guids.Length; i++)
            {
                guids[i].ToByteArray().CopyTo(bytes, i * 16);
            }

            return new Guid(MD5.HashData(bytes));
        }
    }
}
