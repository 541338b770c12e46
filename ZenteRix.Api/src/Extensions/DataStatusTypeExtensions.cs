using SELNEVO.Core;

namespace ZenteRix.Api.Extensions
{
    public static class DataStatusTypeExtensions
    {
        /// <summary>
        /// Whether the status holds all the bits of the flag.
        /// </summary>
        public static bool HasBitFlag(this DataStatusType value, DataStatusType flag)
        {
            return (value & flag) == flag;
        }
    }
}
