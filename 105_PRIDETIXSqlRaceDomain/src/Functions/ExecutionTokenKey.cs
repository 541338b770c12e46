/*
 * Value-type key built from a session instance id, a function object id and a recalculation
 * version. Two keys are equal only when all three fields match, and ==, != and Equals(object) all
 * route through the typed Equals. A bumped recalculation version therefore yields a distinct key.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Structure that provides an index for executing a function in a particular instance
    /// </summary>
    internal struct ExecutionTokenKey
    {
        public ExecutionTokenKey(Guid sessionInstanceId, Guid functionObjectId, int functionRecalculationVersion)
            : this()
        {
            SessionInstanceId = sessionInstanceId;
            FunctionObjectId = functionObjectId;
            FunctionRecalculationVersion = functionRecalculationVersion;
        }

        public Guid FunctionObjectId { get; }
        public int FunctionRecalculationVersion { get; }
        public Guid SessionInstanceId { get; }

        public bool Equals(ExecutionTokenKey other)
        {
            return FunctionObjectId == other.FunctionObjectId && FunctionRecalculationVersion == other.FunctionRecalculationVersion
                && SessionInstanceId.Equals(other.SessionInstanceId);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            { return false; }

            // Null or any non-ExecutionTokenKey object is never equal; otherwise the object is
            // unboxed and compared field by field.
            return obj is ExecutionTokenKey && Equals((ExecutionTokenKey) obj);
        }

        public override int GetHashCode()
        {
            // Mixes the three field hashes with multiplier 397 and XOR, so equal keys always hash
            // alike.
            return ((FunctionObjectId.GetHashCode() * 397) ^ FunctionRecalculationVersion) * 397 ^ SessionInstanceId.GetHashCode();
        }

        public static bool operator ==(ExecutionTokenKey left, ExecutionTokenKey right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ExecutionTokenKey left, ExecutionTokenKey right)
        {
            return !left.Equals(right);
        }
    }
}
