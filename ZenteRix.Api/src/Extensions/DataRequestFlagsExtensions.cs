using ZenteRix.Api.Data.Request;

namespace ZenteRix.Api.Extensions
{
    public static class DataRequestFlagsExtensions
    {
        /// <summary>
        /// Whether the flags hold all the bits of the flag.
        /// </summary>
        public static bool HasBitFlag(this DataRequestFlags flags, DataRequestFlags flag)
        {
            return (flags & flag) == flag;
        }
    }
}
