/*
 * Computes two 32-bit hashes over the bytes of a ByteString, each mixing in one byte per step with
 * unsigned arithmetic that wraps modulo 2^32.
 */
using Google.Protobuf;

namespace SELNEVO.FFC
{
    internal static class HashFunctions
    {
        public static uint JenkinsHash(ByteString buffer)
        {
            uint hash = 0;
            for (int i = 0; i < buffer.Length; i++)
            {
                hash += buffer[i];
                hash += hash << 10;
                hash ^= hash >> 6;
            }
            // An empty buffer gives 0 here, while FNV1aHash returns its offset basis unchanged.
            return hash;
        }

        public static uint FNV1aHash(ByteString keyBuffer)
        {
            const uint FNV1PrimeU32 = 16777619;
            const uint FNV1OffsetBasisU32 = 2166136261;

            uint hash = FNV1OffsetBasisU32;

            for (int i = 0; i < keyBuffer.Length; i++)
            {
                hash ^= keyBuffer[i];
                hash *= FNV1PrimeU32;
            }

            return hash;
        }
    }
}
